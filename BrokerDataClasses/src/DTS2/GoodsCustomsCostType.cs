using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Товар ДТС: номер товара ДТ, метод (и базовый метод для метода 6), заявленная таможенная
    /// стоимость в национальной валюте и в долларах США, графа 45 ДТ и расчёт по методам.
    /// </summary>
    public partial class GoodsCustomsCostType : SaveObject
    {
        private string fMethodNumberCode;
        private string fBaseMethodNumberCode;
        private decimal fNationalDeclaredCustomsCost;
        private decimal fDollarDeclaredCustomsCost;
        private string fCurrencyCode;
        private DTSCustomsCostCalculationType fCalculation;

        public GoodsCustomsCostType()
        {
        }

        public GoodsCustomsCostType(DTSout_CUType header)
        {
            MainObject = header;
        }

        public int GTDGoodsNumber { get; set; }

        public string MethodNumberCode
        {
            get { return fMethodNumberCode; }
            set { fMethodNumberCode = value; DoPropertyChanged(nameof(MethodNumberCode)); }
        }

        public string BaseMethodNumberCode
        {
            get { return fBaseMethodNumberCode; }
            set { fBaseMethodNumberCode = value; DoPropertyChanged(nameof(BaseMethodNumberCode)); }
        }

        public decimal NationalDeclaredCustomsCost
        {
            get { return fNationalDeclaredCustomsCost; }
            set { fNationalDeclaredCustomsCost = value; DoPropertyChanged(nameof(NationalDeclaredCustomsCost)); }
        }

        public decimal DollarDeclaredCustomsCost
        {
            get { return fDollarDeclaredCustomsCost; }
            set { fDollarDeclaredCustomsCost = value; DoPropertyChanged(nameof(DollarDeclaredCustomsCost)); }
        }

        /// <summary>Таможенная стоимость товара из графы 45 ДТ.</summary>
        public decimal DT_G45 { get; set; }

        /// <summary>Валюта платежа по товару.</summary>
        public string CurrencyCode
        {
            get { return fCurrencyCode; }
            set { fCurrencyCode = value; DoPropertyChanged(nameof(CurrencyCode)); }
        }

        /// <summary>
        /// Расчёт по методам; части расчёта метода 1 принадлежат товару (их правка пересчитывает таможенную стоимость).
        /// </summary>
        public DTSCustomsCostCalculationType DTS_CUCustomsCostCalculation
        {
            get { return fCalculation ?? (DTS_CUCustomsCostCalculation = new DTSCustomsCostCalculationType()); }
            set
            {
                fCalculation = value;
                if (value?.DTSMethod1 != null)
                {
                    value.DTSMethod1.Method1CalculationBasis.MainObject = this;
                    value.DTSMethod1.Method1AdditionalSum.MainObject = this;
                    value.DTSMethod1.Method1Deduction.MainObject = this;
                }
            }
        }

        /// <summary>Номер листа товара в электронной копии.</summary>
        public int SheetNumber { get; set; }

        /// <summary>
        /// Таможенная стоимость товара взята из графы 45 ДТ: правка расчёта её не меняет.
        /// </summary>
        public bool IsCustomsCostFromGTD { get; set; }

        /// <summary>
        /// Таможенная стоимость загруженного товара по методу 1 (и методу 6 на его основе), если она не взята из ДТ:
        /// основа расчёта + дополнительные начисления - вычеты; в долларах США - по курсу доллара ДТС с
        /// математическим округлением (без курса - 0).
        /// </summary>
        public void CalcCustomsCost()
        {
            if (!IsLoaded || IsCustomsCostFromGTD || !(MethodNumberCode == "1" || (MethodNumberCode == "6" && BaseMethodNumberCode == "1")))
                return;
            DTSMethod1Type method = DTS_CUCustomsCostCalculation.DTSMethod1;
            NationalDeclaredCustomsCost = method.Method1CalculationBasis.BasisNationalAmount + method.Method1AdditionalSum.TotalAdditionalSum
                - method.Method1Deduction.TotalDeductionAmount;
            decimal usdRate = (MainObject as DTSout_CUType)?.USDRate ?? 0M;
            DollarDeclaredCustomsCost = usdRate == 0M ? 0M : System.Math.Round(NationalDeclaredCustomsCost / usdRate, 2, System.MidpointRounding.AwayFromZero);
        }
    }
}
