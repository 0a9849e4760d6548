using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 28 (редактор eG28_2): сведения о сделке и расчётах по ней.
    /// </summary>
    public partial class G28
    {
        /// <summary>Код формы расчётов.</summary>
        public string PaymentFormCode { get; set; }

        /// <summary>Код особенности сделки.</summary>
        public string DealFeatureCode { get; set; }

        /// <summary>Код характера сделки.</summary>
        public string DealNatureCode { get; set; }

        /// <summary>Особенность расчётов.</summary>
        public string PaymentFeature { get; set; }

        /// <summary>Первый платёж по сделке произведён; его дата.</summary>
        public bool FirstPaymentIndicator { get; set; }

        public DateTime FirstPaymentDate { get; set; }

        /// <summary>Последний платёж по сделке произведён; его дата.</summary>
        public bool LastPaymentIndicator { get; set; }

        public DateTime LastPaymentDate { get; set; }

        /// <summary>Код валюты договора.</summary>
        public string AgreementCurrencyCode { get; set; }
    }
}
