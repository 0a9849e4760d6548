namespace BrokerDataClasses
{
    /// <summary>
    /// Номера общих справочников программы (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static class GlobalDictionaryNameEnum
    {
        /// <summary>Марки дорожных транспортных средств.</summary>
        public const int sprTransportMarks = (int)DictionarysID.sprTypeTransport;
    }
}
