using System;
using System.Collections.Generic;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Документ графы 52 ТД по решению 2: подтверждает предоставление обеспечения (сертификат,
    /// сумма, валюта, способ, товары) или его непредоставление; MainObject - декларация.
    /// </summary>
    public partial class TransitGuaranteeDoc : SaveObject
    {
        public TransitGuaranteeDoc()
        {
        }

        public TransitGuaranteeDoc(BrokerSaveObject owner)
        {
            MainObject = owner;
        }

        /// <summary>Вид документа (код).</summary>
        public string DocKindCode { get; set; }

        public string DocId { get; set; }

        public DateTime DocCreationDate { get; set; }

        /// <summary>Код таможенного органа, выдавшего сертификат обеспечения.</summary>
        public string CertificateCustomsOfficeCode { get; set; }

        public DateTime CertificateDocCreationDate { get; set; }

        public string CertificateRegId { get; set; }

        public decimal GuaranteeAmount { get; set; }

        /// <summary>Валюта суммы обеспечения.</summary>
        public GuaranteeCurrency Currency { get; set; } = new GuaranteeCurrency();

        public string PaymentGuaranteeMethodCode { get; set; }

        /// <summary>Номера товаров, на которые распространяется обеспечение.</summary>
        public List<string> GoodsNumbers { get; set; } = new List<string>();

        public string GoodsNumbersStr
        {
            get { return string.Join(", ", GoodsNumbers); }
        }

        /// <summary>
        /// Свидетельство (сертификат) обеспечения для списка документов: код таможенного органа,
        /// дата (ддММгг) и номер через "/", пустые части пропускаются.
        /// </summary>
        public string CertificateStr
        {
            get
            {
                string date = CertificateDocCreationDate == DateTime.MinValue ? null : CertificateDocCreationDate.ToString("ddMMyy");
                return string.Join("/", new[] { CertificateCustomsOfficeCode, date, CertificateRegId }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            }
        }

        /// <summary>
        /// Сообщает привязкам об изменении свойства (GoodsNumbersStr после правки списка).
        /// </summary>
        public new void DoPropertyChanged(string propertyName)
        {
            base.DoPropertyChanged(propertyName);
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(DocKindCode) && string.IsNullOrEmpty(DocId) && DocCreationDate == DateTime.MinValue
                && string.IsNullOrEmpty(CertificateCustomsOfficeCode) && string.IsNullOrEmpty(CertificateRegId) && GuaranteeAmount == 0
                && string.IsNullOrEmpty(Currency.CurrencyCode) && string.IsNullOrEmpty(PaymentGuaranteeMethodCode) && GoodsNumbers.Count == 0;
        }
    }
}
