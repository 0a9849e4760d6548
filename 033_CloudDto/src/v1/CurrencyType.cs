namespace Cloud.Dto.v1
{
    /// <summary>
    /// Currency: code and name.
    /// </summary>
    public class CurrencyType
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
