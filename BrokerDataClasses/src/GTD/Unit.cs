namespace BrokerDataClasses
{
    /// <summary>
    /// Единица измерения: код, наименование и краткое наименование.
    /// </summary>
    public partial class Unit : CodeInfo
    {
        public string ShortName { get; set; }
    }
}
