namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников (AppData.Dictionarys); NapravleniePerem вызывающие берут как справочник ТН ВЭД.
    /// </summary>
    public static class Typelist
    {
        public const int NapravleniePerem = 7;

        public const int Valul = 12;

        public const int TransportMarks = 59;
    }
}
