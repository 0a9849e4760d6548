/*
 * A document attached to a statement (column 7), with a name, a number and a date; each setter
 * raises DoPropertyChanged. StatementDoc.FromXml and CopyFrom set MainObject on every entry after
 * deserialization, because the parameterless constructor leaves it unset.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses.Statement
{
    /// <summary>
    /// Прилагаемый к заявлению документ: наименование, номер и дата.
    /// </summary>
    public class DocInfo : SaveObject
    {
        private string fDocName;
        private string fDocNumber;
        private DateTime? fDocDate;

        public DocInfo()
        {
        }

        /// <summary>
        /// Binds the entry to its owning document when the entry is created.
        /// </summary>
        public DocInfo(BrokerSaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string DocName
        {
            get { return fDocName; }
            set { fDocName = value; DoPropertyChanged(nameof(DocName)); }
        }

        public string DocNumber
        {
            get { return fDocNumber; }
            set { fDocNumber = value; DoPropertyChanged(nameof(DocNumber)); }
        }

        public DateTime? DocDate
        {
            get { return fDocDate; }
            set { fDocDate = value; DoPropertyChanged(nameof(DocDate)); }
        }

        /// <summary>
        /// An entry is empty only when both name and number are null or whitespace and the date is
        /// null or DateTime.MinValue.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(DocName) && string.IsNullOrWhiteSpace(DocNumber)
                && (DocDate == null || DocDate == DateTime.MinValue);
        }
    }
}
