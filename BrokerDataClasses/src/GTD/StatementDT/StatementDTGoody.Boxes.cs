namespace BrokerDataClasses.StatementDT
{
    public partial class StatementDTGoody
    {
        /// <summary>
        /// Графа 33: код ТН ВЭД товара.
        /// </summary>
        public string g33 { get; set; }
    }
}
