namespace BrokerDataClasses
{
    /// <summary>
    /// Номера классификаторов для AppData.Dictionarys.GetDictionary.
    /// </summary>
    public static class Classificators
    {
        /// <summary>Страны.</summary>
        public const int Страны = (int)DictionarysID.sprLand;
    }
}
