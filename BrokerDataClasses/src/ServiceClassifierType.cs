namespace BrokerDataClasses
{
    /// <summary>
    /// Номера служебных классификаторов (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static class ServiceClassifierType
    {
        /// <summary>Единицы измерения товаров ДТ.</summary>
        public const int GTDEdIzm = (int)DictionarysID.sprAbsizedTypes;
    }
}
