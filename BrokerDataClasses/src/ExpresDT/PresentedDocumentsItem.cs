/*
 * Holds one presented document's mode code, number and date. Each setter stores the value and
 * passes its own property name to DoPropertyChanged. IsEmpty tells a blank row from a filled one.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses.ExpresDT
{
    /// <summary>
    /// Представленный документ: код вида представления, номер и дата.
    /// </summary>
    public partial class PresentedDocumentsItem : SaveObject
    {
        public PresentedDocumentsItem()
        {
        }

        /// <summary>
        /// DocumentItemForAll calls this constructor with the source item's MainObject, so the
        /// copies belong to the same document.
        /// </summary>
        public PresentedDocumentsItem(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        private string fPrPresentedDocumentModeCode;
        public string PrPresentedDocumentModeCode
        {
            get { return fPrPresentedDocumentModeCode; }
            set { fPrPresentedDocumentModeCode = value; DoPropertyChanged(nameof(PrPresentedDocumentModeCode)); }
        }

        private string fPrDocumentNumber;
        public string PrDocumentNumber
        {
            get { return fPrDocumentNumber; }
            set { fPrDocumentNumber = value; DoPropertyChanged(nameof(PrDocumentNumber)); }
        }

        private DateTime? fPrDocumentDate;
        public DateTime? PrDocumentDate
        {
            get { return fPrDocumentDate; }
            set { fPrDocumentDate = value; DoPropertyChanged(nameof(PrDocumentDate)); }
        }

        /// <summary>
        /// Whitespace-only texts count as blank, and DateTime.MinValue counts like a null date. For
        /// example, code " " with no number and a MinValue date gives true, while any non-blank
        /// number gives false.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(PrPresentedDocumentModeCode) && string.IsNullOrWhiteSpace(PrDocumentNumber)
                && (PrDocumentDate == null || PrDocumentDate == DateTime.MinValue);
        }
    }
}
