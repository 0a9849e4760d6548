/*
 * Fills a guarantee document from a record picked in a directory.
 */
using BrokerDataClasses.Spr;

namespace BrokerDataClasses.Transit
{
    public partial class TransitGuaranteeDoc
    {
        /// <summary>
        /// Выбор из справочника: код способа обеспечения или код вида документа.
        /// </summary>
        public override void Assign(object source)
        {
            // A guarantee-method record sets only the method code, and a document-code record sets
            // only the document kind. Each then raises a change notification so bound editors
            // refresh.
            if (source is sprPaymentGuaranteeMethodsRec method)
            {
                PaymentGuaranteeMethodCode = method.Code;
                DoPropertyChanged(nameof(PaymentGuaranteeMethodCode));
            }
            else if (source is sprDocumentCodeRec document)
            {
                DocKindCode = document.Code;
                DoPropertyChanged(nameof(DocKindCode));
            }
            else
            {
                // Any other record type is handled by the base Assign.
                base.Assign(source);
            }
        }
    }
}
