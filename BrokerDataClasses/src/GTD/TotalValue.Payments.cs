using Sector.Core;

namespace BrokerDataClasses
{
    public partial class TotalValue : SaveObject
    {
        private decimal fValue;
        private AllocationAlgorithm fAllocationAlgorithm;

        /// <summary>
        /// Строка общей таблицы расходов (графа ДТС-1), которую представляет итог.
        /// </summary>
        public ChargesAndDeductionsType ChargesAndDeductionsType { get; set; }

        /// <summary>
        /// Наименование строки (графа ДТС-1).
        /// </summary>
        public string Name { get; set; }

        public string CurrencyCode { get; set; }

        /// <summary>
        /// Валюта суммы (для итога фактурной стоимости - валюта счёта).
        /// </summary>
        public TotalCurrency Currency { get; set; } = new TotalCurrency();

        /// <summary>
        /// Курс валюты суммы.
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// Сумма строки, которая распределяется по товарам.
        /// </summary>
        public decimal Value
        {
            get { return fValue; }
            set { fValue = value; DoPropertyChanged(nameof(Value)); }
        }

        /// <summary>
        /// Как сумма распределяется по товарам (Manually - вводится по товарам, итог - их сумма).
        /// </summary>
        public AllocationAlgorithm AllocationAlgorithm
        {
            get { return fAllocationAlgorithm; }
            set { fAllocationAlgorithm = value; DoPropertyChanged(nameof(AllocationAlgorithm)); }
        }
    }
}
