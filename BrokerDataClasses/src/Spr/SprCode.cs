namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников (AppData.Dictionarys).
    /// </summary>
    public static class SprCode
    {
        public const int sprCountry = 1;

        public const int sprTnved = 7;

        public const int sprDealCharacter = 46;
    }
}
