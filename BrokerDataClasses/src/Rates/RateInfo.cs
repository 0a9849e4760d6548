using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ставка платежа, выбранная расчётом платежей (движка ставок в репозитории нет: Rates - заглушка).
    /// </summary>
    public partial class RateInfo
    {
        public Guid TaxCurrencyID { get; set; }

        public decimal TaxAdvalor { get; set; }

        public decimal TaxSpecific { get; set; }

        /// <summary>
        /// Дочерняя преференция ставки.
        /// </summary>
        public string ChildPref { get; set; }

        /// <summary>
        /// Пониженная ставка ВТО.
        /// </summary>
        public bool IsVTO { get; set; }

        /// <summary>
        /// Текст ставки и комментарий к ней (по ним конфликт ставок разрешается без окна).
        /// </summary>
        public string TRStr { get; set; }

        public string Comment { get; set; }
    }
}
