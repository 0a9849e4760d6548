using System.ComponentModel;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Курсы валют метода 6 на основе метода 1 (цена сделки и косвенные платежи), места доставки
    /// методов 2, 3, 6 и 5 и дополнительные сведения ДТС-2.
    /// </summary>
    public partial class DTSout_CUType
    {
        /// <summary>Валюта цены сделки и её курс: по нему цена сделки товаров пересчитывается в национальную валюту.</summary>
        public string DealCurrencyCode61 { get; set; }

        public decimal DealCurrencyRate61 { get; set; }

        /// <summary>Валюта косвенных платежей и её курс.</summary>
        public string IndirectCurrencyCode61 { get; set; }

        public decimal IndirectCurrencyRate61 { get; set; }

        /// <summary>Места доставки до границы и прибытия в корректировках «минус» и «плюс» (методы 2, 3, 6).</summary>
        public string MinusBorderPlace236 { get; set; }

        public string MinusArrivalPlace236 { get; set; }

        public string PlusBorderPlace236 { get; set; }

        public string PlusArrivalPlace236 { get; set; }

        /// <summary>Места доставки до границы и прибытия (метод 5).</summary>
        public string BorderPlace56 { get; set; }

        public string ArrivalPlace56 { get; set; }

        /// <summary>Дополнительные сведения по товарам.</summary>
        public BindingList<AdditionalDataType> AdditionalData { get; set; } = new BindingList<AdditionalDataType>();
    }
}
