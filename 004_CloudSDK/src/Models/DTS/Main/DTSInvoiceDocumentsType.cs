/*
 * Groups the presented invoice documents that share one position number.
 */
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.DTS.Main
{
    public class DTSInvoiceDocumentsType
    {
        public PresentedDocumentType[] InvoiceDocuments { get; set; }

        public int PositionNumber { get; set; }
    }
}
