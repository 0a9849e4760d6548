namespace BrokerDataClasses
{
    /// <summary>
    /// Номера, которые передаются в AppData.Dictionarys.GetDictionary: язык справочника (570 - язык по умолчанию)
    /// и справочник кодов документов.
    /// </summary>
    public static class RefBookList
    {
        /// <summary>Язык справочника по умолчанию.</summary>
        public const int Dic570 = 570;

        /// <summary>Справочник кодов видов документов.</summary>
        public const int Dic33 = 33;
    }
}
