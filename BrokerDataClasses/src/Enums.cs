namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников для AppData.Dictionarys.GetDictionary в виде перечислений.
    /// </summary>
    public static class Enums
    {
        public enum DictionaryType
        {
            sprUnits = DictionarysID.sprAbsizedTypes,
            sprCurrency = DictionarysID.sprValuta,
        }
    }
}
