using System;
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Запись графы B (подробности подсчёта): платёж с суммой и его получатель, задаваемый по БИН
    /// или ИИН; Details - разбивка платежа по датам.
    /// </summary>
    public partial class GBItem : SaveObject
    {
        /// <summary>Для XmlSerializer: запись без владельца.</summary>
        public GBItem()
        {
        }

        public GBItem(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string PaymentCode { get; set; }

        public string PaymentCurrencyCode { get; set; }

        public decimal SumDT { get; set; }

        public DateTime PaymentDate { get; set; }

        public decimal PaymentAmount { get; set; }

        /// <summary>Способ уплаты (PaymentWayCode).</summary>
        public string PaymentWayCode { get; set; }

        public string BIN { get; set; }

        public bool IsBIN { get; set; } = true;

        public bool IsIIN { get; set; }

        public ITN ITN { get; set; } = new ITN();

        public BindingList<GBItem> Details { get; set; } = new BindingList<GBItem>();

        /// <summary>Текст записи: код платежа и получатель.</summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = string.IsNullOrEmpty(BIN) ? PaymentCode : PaymentCode + " " + BIN;
        }
    }
}
