namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников (первый аргумент AppData.Dictionarys.GetDictionary) по видам: таможенные органы, классификатор стран.
    /// </summary>
    public static class RefBookTypes
    {
        /// <summary>Справочник таможенных органов.</summary>
        public const int References = 14;

        /// <summary>Классификатор стран мира.</summary>
        public const int Classifiers = 1;
    }
}
