namespace BrokerDataClasses
{
    /// <summary>
    /// Страна программы. Значения - цифровые коды стран (ISO 3166): вызывающие сравнивают
    /// (int)AppData.CountryProgram с 643. Несколько имён одной страны - синонимы.
    /// </summary>
    public enum CountryProgram
    {
        Kazakhstan = 398,
        KAZAKHSTAN = Kazakhstan,
        Kazah = Kazakhstan,
        KZ = Kazakhstan,
        Kz = Kazakhstan,
        RK = Kazakhstan,
        Russian = 643,
        RUSSIA = Russian,
        RUS = Russian,
        RU = Russian,
        Ru = Russian,
        Belarus = 112,
        BELARUS = Belarus,
        BL = Belarus,
        By = Belarus,
        /// <summary>Армения (вид номера налогоплательщика для участника вне РК).</summary>
        ARTN = 51
    }
}
