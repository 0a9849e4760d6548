namespace BrokerDataClasses
{
    public partial class ITN
    {
        /// <summary>
        /// Запасной идентификационный номер лица (ИИН и т.п.), когда БИН не указан.
        /// </summary>
        public string Reserv { get; set; }
    }
}
