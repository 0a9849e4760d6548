namespace BrokerDataClasses
{
    /// <summary>
    /// Режим расчёта общей таблицы расходов.
    /// </summary>
    public enum CalcCostMode
    {
        NotCalc,
        DontCalc = NotCalc,
        Calc42,
        Calc42to45,
        dmUserCostValues,
        AddotionalOnly,
        CalcMergeIfExceptsFields,
        RateEachInvoice,
    }
}
