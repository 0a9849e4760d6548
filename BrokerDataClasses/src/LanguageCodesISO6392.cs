namespace BrokerDataClasses
{
    /// <summary>
    /// Языки по ISO 639-2; значение - ID записи справочника «Языки» (его хранит NameLang).
    /// Номер записи русского языка в первом коммите не задан; принят 1.
    /// </summary>
    public enum LanguageCodesISO6392
    {
        rus = 1
    }
}
