namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Способ распределения суммы таблицы расходов ДТС-2 по товарам (значения как в облачной ДТ).
    /// </summary>
    public enum AllocationAlgorithm
    {
        WeightBrutto = 0,
        Cost = 2,
        Table = 3,
    }
}
