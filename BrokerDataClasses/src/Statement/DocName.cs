namespace BrokerDataClasses.Statement
{
    /// <summary>
    /// Наименование документа для выпадающего списка графы 7.
    /// </summary>
    public class DocName
    {
        public string Name { get; set; }
    }
}
