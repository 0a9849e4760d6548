namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников-классификаторов (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static class ClassifierType
    {
        /// <summary>Валюты.</summary>
        public const int Currency = (int)DictionarysID.sprValuta;

        /// <summary>Единицы измерения.</summary>
        public const int Units = (int)DictionarysID.sprAbsizedTypes;
    }
}
