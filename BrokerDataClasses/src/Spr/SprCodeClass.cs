namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников (AppData.Dictionarys).
    /// </summary>
    public static class SprCodeClass
    {
        public const int DocumentCode = 33;
    }
}
