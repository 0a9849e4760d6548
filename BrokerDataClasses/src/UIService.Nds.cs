namespace BrokerDataClasses
{
    public static partial class UIService
    {
        /// <summary>
        /// Выбор ставки по запросу (Rates.ChooseRate); без делегата выбор не делается.
        /// </summary>
        public static ChooseRate ChooseRateDelegate { get; set; }
    }
}
