namespace BrokerDataClasses
{
    /// <summary>
    /// Из какого справочника выбираются единицы измерения: ЕДИ (DictionarysID.ЕДИ) или ЕДВ ЕАЭС
    /// (DictionarysID.ЕДВ_ЕАЭС).
    /// </summary>
    public enum UnitDictionaryType
    {
        ЕДИ = 0,
        ЕДВ_ЕАЭС = 1
    }
}
