namespace BrokerDataClasses
{
    public static partial class Rates
    {
        /// <summary>
        /// Не показывать сообщения о выборе ставок, пока идёт пересчёт группы товаров.
        /// </summary>
        public static bool HideInformationMsg { get; set; }
    }
}
