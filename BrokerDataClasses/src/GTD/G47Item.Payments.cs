namespace BrokerDataClasses
{
    public partial class G47Item
    {
        /// <summary>
        /// Налоговая база, введённая вручную (при TaxBaseIsManualModeOn она заменяет рассчитанную TaxBase).
        /// </summary>
        public decimal TaxBaseManual { get; set; }

        /// <summary>
        /// Специфическая налоговая база, введённая вручную.
        /// </summary>
        public decimal TaxBaseSpecManual { get; set; }

        /// <summary>
        /// Наименование валюты второй (специфической) составляющей ставки.
        /// </summary>
        public string RateCurrencyName2 { get; set; }

        /// <summary>
        /// Признак сравнения составляющих комбинированной ставки ("2" - в пользу "не меньше").
        /// </summary>
        public string ComparisonOperationsSign { get; set; }
    }
}
