/*
 * Holds one currency-conversion row of the DTS: the goods number, the DTS position, the currency
 * code, the rate, the number of currency units the rate is quoted for, and the amount in that
 * currency. Each setter stores its field and raises a property-changed notification.
 * CurrencyScaleNumber is derived from the quantity and is kept out of XML.
 */
using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Пересчёт валюты в ДТС: товар, позиция (графа листа ДТС), валюта, курс и сумма в валюте.
    /// </summary>
    public class DTSCurrencyPaymentType : SaveObject
    {
        private int fGoodsNum;
        private string fPositionsNumber;
        private string fCurrencyCode;
        private decimal fCurrencyRate;
        private decimal fCurrencyAmount;
        private int fCurrencyQuantity;

        public DTSCurrencyPaymentType()
        {
        }

        /// <summary>
        /// The header becomes MainObject, so the row belongs to that document. The parameterless
        /// constructor is the one XML serialization needs.
        /// </summary>
        public DTSCurrencyPaymentType(SaveObject header)
        {
            MainObject = header;
        }

        public int GoodsNum
        {
            get { return fGoodsNum; }
            set { fGoodsNum = value; DoPropertyChanged(nameof(GoodsNum)); }
        }

        public string PositionsNumber
        {
            get { return fPositionsNumber; }
            set { fPositionsNumber = value; DoPropertyChanged(nameof(PositionsNumber)); }
        }

        public string CurrencyCode
        {
            get { return fCurrencyCode; }
            set { fCurrencyCode = value; DoPropertyChanged(nameof(CurrencyCode)); }
        }

        public decimal CurrencyRate
        {
            get { return fCurrencyRate; }
            set { fCurrencyRate = value; DoPropertyChanged(nameof(CurrencyRate)); }
        }

        /// <summary>Количество единиц валюты, за которое дан курс (1, 10, 100...).</summary>
        public int CurrencyQuantity
        {
            get { return fCurrencyQuantity; }
            set { fCurrencyQuantity = value; DoPropertyChanged(nameof(CurrencyQuantity)); }
        }

        /// <summary>
        /// Масштаб курса для электронной копии: показатель степени десяти количества единиц валюты
        /// (1 - 0, 10 - 1, 100 - 2; без количества - 0).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int CurrencyScaleNumber
        {
            get
            {
                // Counts how many times the quantity can be divided by ten while it is still at
                // least 10. For example, 100 goes 100, 10, 1, so the scale is 2. A quantity of 250
                // goes 250, 25, 2, so its scale is also 2. Zero, negative and single-digit
                // quantities give 0.
                int scale = 0;
                for (int quantity = fCurrencyQuantity; quantity >= 10; quantity /= 10)
                    scale++;
                return scale;
            }
        }

        public decimal CurrencyAmount
        {
            get { return fCurrencyAmount; }
            set { fCurrencyAmount = value; DoPropertyChanged(nameof(CurrencyAmount)); }
        }
    }
}
