namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// Платежи графы 47 пересчитываются автоматически.
        /// </summary>
        public bool AutoCalcG47 { get; set; } = true;

        /// <summary>
        /// Общая таблица расходов КТС (null у КТС, созданных до появления таблиц расходов).
        /// </summary>
        public TableCosts TableCosts { get; set; }
    }
}
