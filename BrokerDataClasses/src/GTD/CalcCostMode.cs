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

        /// <summary>Расчёт графы 45 (от фактурной стоимости) - КДТ, КДТ/КТС.</summary>
        CalcG45 = cm42to45,

        /// <summary>Расчёт от таможенной стоимости, принятой в ДТС (пересчёт гр. 45 ДТ по ДТС-1).</summary>
        CalcFromCustomsValue = cm45to42,

        // Режимы граф 12 и 22 страницы ДТ: вручную - обе графы вводятся; Auto_G9 - графа 22
        // считается (таможенная стоимость вводится, фактурная из неё); Auto_G54 - графа 12
        // считается (фактурная стоимость вводится, таможенная из неё).
        Manual = Manually,
        Ручной = Manually,
        Auto_G9 = cm45to42,
        Auto_G54 = cm42to45,

        /// <summary>Расчёт графы 45 из графы 42 (таблица ДТ).</summary>
        CalcFromG42 = cm42to45,

        /// <summary>Распределение от общей фактурной стоимости (расчёт графы 45 из графы 42).</summary>
        AllocateByTotalInvoiceValue = cm42to45,

        /// <summary>Расчёт графы 45 из графы 42 без наценок.</summary>
        ExcludeMargins = cm45to42 + 1,
    }
}
