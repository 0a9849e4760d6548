namespace BrokerDataClasses
{
    /// <summary>
    /// Итоговое значение, введённое вручную.
    /// </summary>
    public partial class TotalValue
    {
        public decimal Count { get; set; }
    }
}
