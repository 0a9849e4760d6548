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

        /// <summary>Расчёт от фактурной стоимости (гр. 42) к таможенной (гр. 45).</summary>
        cm42to45 = Calc42to45,

        /// <summary>Расчёт от таможенной стоимости (гр. 45) к фактурной (гр. 42).</summary>
        cm45to42 = RateEachInvoice + 1,

        // Названия режимов в окнах общей таблицы расходов (ДТ и КТС).
        ByInvoice = cm42to45,
        Calculation = cm42to45,
        ByCustoms = cm45to42,
        Customs = cm45to42,
        Manually = dmUserCostValues,
        ValueIsDistributedByQualifier = Manually,
        CustomsByBroker = ByInvoice,
        InValute = ByCustoms,
    }
}
