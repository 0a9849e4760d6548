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

        public DTSCustomsCostCalculationType DTS_CUCustomsCostCalculation { get; set; } = new DTSCustomsCostCalculationType();
    }
}
