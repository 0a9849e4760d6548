/*
 * Wraps the cloud share API used to send document packages: a file gets an upload address and ID
 * from CreateFileUploadUrl, its bytes go to that address through UploadS3File, and AcceptFile
 * confirms it. CreateTicket then takes the collected file IDs and returns a ticket ID, which
 * SendTicketToBuh can forward by e-mail. Every call goes through one CloudApiClient built against
 * CloudShareUrl. The two ticket requests are stamped with the signed-in user and active key by
 * Owner.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BrokerDataClasses.DocCloud.Models;
using BrokerDataClasses.Service;
using Cloud.Dto.v1;
using Cloud.SDK.Helpers;

namespace BrokerDataClasses.DocCloud.Services
{
    /// <summary>
    /// Пакеты отправки через API облака (адрес - CloudApiSettings.CloudShareUrl).
    /// </summary>
    public class CloudShareService : IShareService
    {
        public const string FileUploadRoute = RoutesHelper.Ticket.BASE + "/file/upload";

        public const string FileAcceptRoute = RoutesHelper.Ticket.BASE + "/file/accept";

        private readonly CloudApiClient client;

        public CloudShareService(IAccessTokenProviderService tokens)
        {
            client = new CloudApiClient(() => CloudApiSettings.CloudShareUrl, tokens);
        }

        public async Task<TicketFileUploadUrl> CreateFileUploadUrl(TicketFileUploadInfo info)
        {
            var response = await client.Post<TicketFileUploadUrlResponse>(FileUploadRoute, new TicketFileUploadRequest
            {
                FileName = info.FileName,
                ContentType = info.ContentType,
                Length = info.Length,
                SHA256 = info.SHA256
            });
            // The returned Id is the value that AcceptFile and CreateTicket's fileIds later take.
            return new TicketFileUploadUrl { Id = response.Id, Url = response.Url };
        }

        public Task UploadS3File(string url, Stream stream, string sha256Base64)
        {
            // Rewinds so the whole stream is sent even if it was already read, for example to
            // compute the hash; a stream that cannot seek throws here.
            stream.Position = 0;
            var content = new System.Net.Http.StreamContent(stream);
            return client.Put(url, content, sha256Base64);
        }

        public Task AcceptFile(Guid fileId)
        {
            return client.Post<BaseResponse>(FileAcceptRoute, new TicketRequest { Id = fileId });
        }

        public async Task<Guid> CreateTicket(bool forSupport, string message, ShareDocumentType documentType, string documentNumber,
            Guid? declarationId, bool isRelationDocumentExists, int version, Guid[] fileIds)
        {
            // The document type crosses between the two enums by integer value, so both must keep
            // the same numbering.
            var response = await client.Post<TicketCreateResponse>(RoutesHelper.Ticket.BASE, Owner(new TicketCreateRequest
            {
                ForSupport = forSupport,
                Message = message,
                DocumentType = (Cloud.Dto.DocumentType)(int)documentType,
                DocumentNumber = documentNumber,
                DeclarationId = declarationId,
                IsRelationDocumentExists = isRelationDocumentExists,
                Version = version,
                FileIds = fileIds
            }));
            return response.Id;
        }

        public Task SendTicketToBuh(Guid ticketId, string email)
        {
            return client.Post<BaseResponse>(RoutesHelper.Ticket.SEND_TO_BUH, Owner(new TicketSendToBuhRequest { Id = ticketId, Email = email }));
        }

        /// <summary>
        /// Fills the owner fields in place and returns the same object; with no active key or
        /// profile, both BIN fields are null.
        /// </summary>
        private static T Owner<T>(T request) where T : BaseOwnerRequest
        {
            request.UserId = AppData.UserID;
            request.Workplace = AppData.ActiveKeyNum;
            request.LicenseBIN = AppData.ActiveKey?.Profile?.BIN;
            request.OwnerBIN = AppData.ActiveKey?.Profile?.BIN;
            return request;
        }
    }
}
