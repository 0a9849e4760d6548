/*
 * Holds one preceding document as a document kind code and a registration number. Both setters
 * call DoPropertyChanged.
 */
using Sector.Core;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Предшествующий документ: код вида документа и регистрационный номер.
    /// </summary>
    public class PrevDocItem : SaveObject
    {
        public PrevDocItem()
        {
        }

        public PrevDocItem(BrokerSaveObject mainObject)
        {
            MainObject = mainObject;
        }

        private string fDocumentCode;
        public string DocumentCode
        {
            get { return fDocumentCode; }
            set { fDocumentCode = value; DoPropertyChanged(nameof(DocumentCode)); }
        }

        private string fRegNumber;
        public string RegNumber
        {
            get { return fRegNumber; }
            set { fRegNumber = value; DoPropertyChanged(nameof(RegNumber)); }
        }

        /// <summary>
        /// Returns true when both fields are null or whitespace. For example, DocumentCode "  "
        /// with RegNumber null gives true, so PrevDoc.ClearEmpty removes that row.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(DocumentCode) && string.IsNullOrWhiteSpace(RegNumber);
        }
    }
}
