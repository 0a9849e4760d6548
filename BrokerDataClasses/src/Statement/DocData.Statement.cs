namespace BrokerDataClasses
{
    public partial class DocData
    {
        /// <summary>Процедура заявления (столбец [Proc] списка заявлений).</summary>
        public string Proc { get; set; }

        /// <summary>Вид заявления (столбец DocumentType списка заявлений).</summary>
        public StatementDocType StatementDocumentType { get; set; }
    }
}
