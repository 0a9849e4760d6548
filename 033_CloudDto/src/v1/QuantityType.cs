namespace Cloud.Dto.v1
{
    /// <summary>
    /// Quantity with its unit of measure.
    /// </summary>
    public class QuantityType
    {
        public decimal Quantity { get; set; }
        public string UnitCode { get; set; }
        public string UnitName { get; set; }
    }
}
