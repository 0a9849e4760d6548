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

        public DTSCurrencyPaymentType()
        {
        }

        public DTSCurrencyPaymentType(DTSout_CUType header)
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

        public decimal CurrencyAmount
        {
            get { return fCurrencyAmount; }
            set { fCurrencyAmount = value; DoPropertyChanged(nameof(CurrencyAmount)); }
        }
    }
}
