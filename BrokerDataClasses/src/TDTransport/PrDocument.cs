/*
 * Holds the document that confirms a signer's authority: its name, number and optional date. Each
 * setter stores the value and then calls DoPropertyChanged with the property's name.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Документ, подтверждающий полномочия подписавшего: наименование, номер и дата.
    /// </summary>
    public class PrDocument : SaveObject
    {
        private string fPrDocumentName;
        private string fPrDocumentNumber;
        /// <summary>
        /// Stays null until a date is entered.
        /// </summary>
        private DateTime? fPrDocumentDate;

        /// <summary>
        /// There is only the implicit parameterless constructor, so this class does not set
        /// MainObject itself.
        /// </summary>
        public string PrDocumentName
        {
            get { return fPrDocumentName; }
            set { fPrDocumentName = value; DoPropertyChanged(nameof(PrDocumentName)); }
        }

        public string PrDocumentNumber
        {
            get { return fPrDocumentNumber; }
            set { fPrDocumentNumber = value; DoPropertyChanged(nameof(PrDocumentNumber)); }
        }

        public DateTime? PrDocumentDate
        {
            get { return fPrDocumentDate; }
            set { fPrDocumentDate = value; DoPropertyChanged(nameof(PrDocumentDate)); }
        }
    }
}
