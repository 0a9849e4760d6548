namespace BrokerDataClasses
{
    /// <summary>
    /// Режим расчёта общей таблицы расходов.
    /// </summary>
    public enum CalcCostMode
    {
        NotCalc,
        Calc42,
        Calc42to45,
    }
}
