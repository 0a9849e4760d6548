namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Номера справочников, которые открывают редакторы декларации на транспортные средства.
        /// </summary>
        public static class Dictionary
        {
            /// <summary>Страны.</summary>
            public const int DestinationCountry = (int)DictionarysID.sprLand;

            /// <summary>Единицы измерения.</summary>
            public const int EdIzm = (int)DictionarysID.ЕДИ;
        }
    }
}
