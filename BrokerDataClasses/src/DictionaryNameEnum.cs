namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников документа (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static class DictionaryNameEnum
    {
        public const int sprTnved = 7;
    }
}
