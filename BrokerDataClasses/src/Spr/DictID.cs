namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников (AppData.Dictionarys).
    /// </summary>
    public static partial class DictID
    {
        public const int DocumentCode = 33;

        public const int PaymentSpecific = 42;
    }
}
