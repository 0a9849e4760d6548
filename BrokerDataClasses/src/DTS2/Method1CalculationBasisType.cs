using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Метод 1: цена сделки и косвенные платежи; MainObject - товар ДТС. В загруженной строке цена сделки
    /// пересчитывается в национальную валюту по курсу цены сделки ДТС (с округлением таблицы расходов), основа
    /// расчёта - цена сделки в национальной валюте и косвенные платежи, с ней - таможенная стоимость товара.
    /// </summary>
    public class Method1CalculationBasisType : SaveObject
    {
        private decimal fDealCurrencyAmount;
        private decimal fDealNationalAmount;
        private decimal fIndirectNationalPayment;
        private decimal fBasisNationalAmount;

        public decimal DealCurrencyAmount
        {
            get { return fDealCurrencyAmount; }
            set
            {
                fDealCurrencyAmount = value;
                DoPropertyChanged(nameof(DealCurrencyAmount));
                DTSout_CUType header = (MainObject as GoodsCustomsCostType)?.MainObject as DTSout_CUType;
                if (IsLoaded && header != null && header.DealCurrencyRate61 != 0M)
                    DealNationalAmount = RoundUtils.Round2(value * header.DealCurrencyRate61, 2, header.DateCalculate);
            }
        }

        public decimal DealNationalAmount
        {
            get { return fDealNationalAmount; }
            set { fDealNationalAmount = value; DoPropertyChanged(nameof(DealNationalAmount)); CalcBasis(); }
        }

        public decimal IndirectNationalPayment
        {
            get { return fIndirectNationalPayment; }
            set { fIndirectNationalPayment = value; DoPropertyChanged(nameof(IndirectNationalPayment)); CalcBasis(); }
        }

        public decimal BasisNationalAmount
        {
            get { return fBasisNationalAmount; }
            set
            {
                fBasisNationalAmount = value;
                DoPropertyChanged(nameof(BasisNationalAmount));
                if (IsLoaded)
                    (MainObject as GoodsCustomsCostType)?.CalcCustomsCost();
            }
        }

        private void CalcBasis()
        {
            if (IsLoaded)
                BasisNationalAmount = DealNationalAmount + IndirectNationalPayment;
        }
    }
}
