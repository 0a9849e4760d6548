/*
 * Holds one payment obligation of a statement: the payment kind, an amount with its currency, and
 * the backing document's number and dates. Its fields are declared together at the top. Each
 * property setter stores the value as given, with no range or date-order check, and then calls
 * DoPropertyChanged with the property's name.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Платёжное обязательство заявления: вид платежа, сумма, валюта и документ со сроком.
    /// </summary>
    public class PaymentObligations : BrokerSaveObject
    {
        private string fPaymentCode;
        /// <summary>
        /// PaymentValue is decimal and starts at 0.
        /// </summary>
        private decimal fPaymentValue;
        private string fCurrencyCode;
        private string fDocNumber;
        /// <summary>
        /// The nullable dates stay null until they are filled in.
        /// </summary>
        private DateTime? fDocDate;
        private DateTime? fDocEndDate;

        /// <summary>
        /// With this constructor MainObject stays unset, and the owner must be linked afterwards.
        /// </summary>
        public PaymentObligations()
        {
        }

        public PaymentObligations(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string PaymentCode
        {
            get { return fPaymentCode; }
            set { fPaymentCode = value; DoPropertyChanged(nameof(PaymentCode)); }
        }

        public decimal PaymentValue
        {
            get { return fPaymentValue; }
            set { fPaymentValue = value; DoPropertyChanged(nameof(PaymentValue)); }
        }

        public string CurrencyCode
        {
            get { return fCurrencyCode; }
            set { fCurrencyCode = value; DoPropertyChanged(nameof(CurrencyCode)); }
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

        public DateTime? DocEndDate
        {
            get { return fDocEndDate; }
            set { fDocEndDate = value; DoPropertyChanged(nameof(DocEndDate)); }
        }
    }
}
