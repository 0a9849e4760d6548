namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Файл пакета отправки, для которого запрашивается адрес загрузки; SHA256 - хеш в hex.
    /// </summary>
    public class TicketFileUploadInfo
    {
        public string FileName { get; set; }

        public string ContentType { get; set; }

        public long Length { get; set; }

        public string SHA256 { get; set; }
    }
}
