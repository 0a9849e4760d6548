/*
 * Describes one goods line of a shipment: codes, texts, quantity, weights and costs, plus a unit,
 * a currency and presented documents. Each scalar property keeps a private backing field, and its
 * setter stores the value and then passes the property's own name to DoPropertyChanged. EdIzm,
 * Currency and PresenredDocuments are auto-properties initialised to new objects, so a fresh goods
 * line starts with none of them null.
 */
using Sector.Core;

namespace BrokerDataClasses.ExpresDT
{
    /// <summary>
    /// Товар отправки экспресс-ДТ.
    /// </summary>
    public class ExpresDTGoods : SaveObject
    {
        /// <summary>
        /// Leaves MainObject unset. For goods read from XML, ExpresDT.LoadXml sets it afterwards to
        /// the owning document.
        /// </summary>
        public ExpresDTGoods()
        {
        }

        /// <summary>
        /// LoadDefaults uses this constructor and passes the ExpresDT itself, so the first goods
        /// line belongs to that document from the start.
        /// </summary>
        public ExpresDTGoods(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>
        /// Stored exactly as set: nothing here renumbers goods when lines are added to or removed
        /// from a shipment's list.
        /// </summary>
        private int fGoodyNum;
        public int GoodyNum
        {
            get { return fGoodyNum; }
            set { fGoodyNum = value; DoPropertyChanged(nameof(GoodyNum)); }
        }

        /// <summary>
        /// Kept as given, with no trimming or format check before the change notification.
        /// </summary>
        private string fTNVEDCode;
        public string TNVEDCode
        {
            get { return fTNVEDCode; }
            set { fTNVEDCode = value; DoPropertyChanged(nameof(TNVEDCode)); }
        }

        private string fDescription;
        public string Description
        {
            get { return fDescription; }
            set { fDescription = value; DoPropertyChanged(nameof(Description)); }
        }

        private string fPremechanie;
        public string Premechanie
        {
            get { return fPremechanie; }
            set { fPremechanie = value; DoPropertyChanged(nameof(Premechanie)); }
        }

        private string fTTNNumber;
        public string TTNNumber
        {
            get { return fTTNNumber; }
            set { fTTNNumber = value; DoPropertyChanged(nameof(TTNNumber)); }
        }

        private string fPrecedingDocumentNumber;
        public string PrecedingDocumentNumber
        {
            get { return fPrecedingDocumentNumber; }
            set { fPrecedingDocumentNumber = value; DoPropertyChanged(nameof(PrecedingDocumentNumber)); }
        }

        private string fDocumentKind;
        public string DocumentKind
        {
            get { return fDocumentKind; }
            set { fDocumentKind = value; DoPropertyChanged(nameof(DocumentKind)); }
        }

        /// <summary>
        /// Quantity, weights and costs are decimals that start at 0. Their setters store any value
        /// as given, negatives included, and always notify, even when the new value equals the old
        /// one.
        /// </summary>
        private decimal fQuantity;
        public decimal Quantity
        {
            get { return fQuantity; }
            set { fQuantity = value; DoPropertyChanged(nameof(Quantity)); }
        }

        private decimal fGrossWeight;
        public decimal GrossWeight
        {
            get { return fGrossWeight; }
            set { fGrossWeight = value; DoPropertyChanged(nameof(GrossWeight)); }
        }

        private decimal fNetWeight;
        public decimal NetWeight
        {
            get { return fNetWeight; }
            set { fNetWeight = value; DoPropertyChanged(nameof(NetWeight)); }
        }

        private decimal fInvoicedCost;
        public decimal InvoicedCost
        {
            get { return fInvoicedCost; }
            set { fInvoicedCost = value; DoPropertyChanged(nameof(InvoicedCost)); }
        }

        private decimal fCustomCost;
        public decimal CustomCost
        {
            get { return fCustomCost; }
            set { fCustomCost = value; DoPropertyChanged(nameof(CustomCost)); }
        }

        /// <summary>Единица измерения количества (справочник 2).</summary>
        public CodeInfo EdIzm { get; set; } = new CodeInfo();

        /// <summary>Валюта фактурной стоимости (справочник 12).</summary>
        public CodeInfo Currency { get; set; } = new CodeInfo();

        /// <summary>Представленные документы по товару.</summary>
        public PresentedDocuments PresenredDocuments { get; set; } = new PresentedDocuments();
    }
}
