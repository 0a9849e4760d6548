namespace BrokerDataClasses
{
    /// <summary>
    /// Общие константы окон справочников.
    /// </summary>
    public static class GlobalStructs
    {
        /// <summary>
        /// Номера справочников, открываемых из полей адреса (AppData.Dictionarys.GetDictionary).
        /// </summary>
        public static class ViewType
        {
            public const int CountryDictView = 1;
            public const int KATODictView = 29;
        }
    }
}
