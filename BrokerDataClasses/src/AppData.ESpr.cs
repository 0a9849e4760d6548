namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Номера справочников граф ТД (AppData.Dictionarys.GetDictionary).
        /// </summary>
        public static class ESpr
        {
            /// <summary>Декларанты (лица, заполнившие декларацию).</summary>
            public const int sprDeclarantG54 = (int)DictionarysID.sprDeclarant;

            /// <summary>Коды мер обеспечения для графы 52 ТД.</summary>
            public const int sprG49Raw = (int)DictionarysID.sprSecuretyMeasures;
        }
    }
}
