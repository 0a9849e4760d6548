using Cloud.Dto.v1;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Порция заголовков синхронизации (DeclarationSyncResponse) с признаком удаления.
    /// </summary>
    public class CloudDeclarationSyncResponse : BaseResponse
    {
        public CloudDeclarationHeader[] Headers { get; set; }

        public int PortionSize { get; set; }

        public int TotalCount { get; set; }

        public long MaxRowId { get; set; }
    }
}
