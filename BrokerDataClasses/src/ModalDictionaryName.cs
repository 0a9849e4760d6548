namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников, которые открываются диалогом выбора (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static class ModalDictionaryName
    {
        /// <summary>Единицы измерения.</summary>
        public const int UnitDictionary = (int)DictionarysID.sprAbsizedTypes;
    }
}
