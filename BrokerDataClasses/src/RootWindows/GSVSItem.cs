namespace BrokerDataClasses
{
    /// <summary>
    /// Позиция справочника ГСВС: код и наименование.
    /// </summary>
    public class GSVSItem
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
