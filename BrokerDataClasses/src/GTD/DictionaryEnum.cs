namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников по назначению (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static partial class DictionaryEnum
    {
        /// <summary>Валюты.</summary>
        public const int CURRENCY = (int)DictionarysID.sprValuta;

        /// <summary>Единицы измерения.</summary>
        public const int DIMENSION = (int)DictionarysID.ЕДИ;
    }
}
