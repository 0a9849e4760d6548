namespace BrokerDataClasses
{
    /// <summary>
    /// Итоговое значение, введённое вручную.
    /// </summary>
    public class TotalValue
    {
        public decimal Count { get; set; }
    }
}
