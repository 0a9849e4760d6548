namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников графы 52 ТД (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static partial class DictionaryType
    {
        /// <summary>Случаи непредоставления обеспечения.</summary>
        public const int NoGuaranteeCauses = (int)DictionarysID.sprExceptions;

        /// <summary>Виды документов.</summary>
        public const int DocumentCode = (int)DictionarysID.sprTypeDoc;

        /// <summary>Валюты.</summary>
        public const int Currency = (int)DictionarysID.sprValuta;

        /// <summary>Способы обеспечения уплаты таможенных платежей.</summary>
        public const int PaymentGuaranteeMethods = (int)DictionarysID.sprProvObesByTransit_Blank;
    }
}
