namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Вид документа в пакете отправки (значения - Cloud.Dto.DocumentType).
    /// </summary>
    public enum ShareDocumentType
    {
        DT = 0,
        TD = 1,
        Act = 2
    }
}
