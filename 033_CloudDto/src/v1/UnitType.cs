namespace Cloud.Dto.v1
{
    /// <summary>
    /// Unit of measure: code from the units catalogue and its short name.
    /// </summary>
    public class UnitType
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
