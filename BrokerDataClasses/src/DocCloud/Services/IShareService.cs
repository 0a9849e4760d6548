using System;
using System.IO;
using System.Threading.Tasks;
using BrokerDataClasses.DocCloud.Models;

namespace BrokerDataClasses.DocCloud.Services
{
    /// <summary>
    /// Пакеты отправки (тикеты) в облаке: файлы загружаются по выданным адресам, затем тикет собирает их.
    /// </summary>
    public interface IShareService
    {
        Task<TicketFileUploadUrl> CreateFileUploadUrl(TicketFileUploadInfo info);

        /// <summary>
        /// Кладёт файл по адресу загрузки; sha256Base64 - хеш содержимого (сервер его сверяет).
        /// </summary>
        Task UploadS3File(string url, Stream stream, string sha256Base64);

        /// <summary>
        /// Подтверждает загруженный файл.
        /// </summary>
        Task AcceptFile(Guid fileId);

        /// <summary>
        /// Создаёт тикет из загруженных файлов; возвращает его ID.
        /// </summary>
        Task<Guid> CreateTicket(bool forSupport, string message, ShareDocumentType documentType, string documentNumber,
            Guid? declarationId, bool isRelationDocumentExists, int version, Guid[] fileIds);

        /// <summary>
        /// Отправляет тикет бухгалтеру на e-mail.
        /// </summary>
        Task SendTicketToBuh(Guid ticketId, string email);
    }
}
