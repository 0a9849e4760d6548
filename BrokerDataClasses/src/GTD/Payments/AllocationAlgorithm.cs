namespace BrokerDataClasses
{
    /// <summary>
    /// Способ распределения суммы общей таблицы расходов по товарам (значения как в облачной ДТ:
    /// 0 - по весу брутто, 2 - по стоимости, 3 - по таблице, введённой вручную).
    /// </summary>
    public enum AllocationAlgorithm
    {
        WeightBrutto = 0,
        W = WeightBrutto,
        WeightGross = WeightBrutto,
        ИнойАлгоритмРаспределения = 1,
        CostPrice = 2,
        Table = 3,
        Manually = Table,
        ManualAllocation = Table,
        Вручную = Table,

        /// <summary>По количеству товара в единице измерения.</summary>
        ЕдиницаИзмерения = 4,
    }
}
