namespace BrokerDataClasses.StatementDT
{
    public partial class StatementDTGoody
    {
        /// <summary>Номер товара заявления (с 1).</summary>
        public int GoodyNum { get; set; }
    }
}
