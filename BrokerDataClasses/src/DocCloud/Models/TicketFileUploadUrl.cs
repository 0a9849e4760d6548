using System;

namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Адрес загрузки файла пакета и ID файла.
    /// </summary>
    public class TicketFileUploadUrl
    {
        public Guid Id { get; set; }

        public string Url { get; set; }
    }
}
