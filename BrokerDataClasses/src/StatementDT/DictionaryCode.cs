namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников граф документов заявления к ДТ (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static class DictionaryCode
    {
        /// <summary>Виды документов.</summary>
        public const int GTD_DocInfoCode = (int)DictionarysID.sprTypeDoc;

        /// <summary>Признаки документов.</summary>
        public const int GTD_DocSignCode = (int)DictionarysID.sprSigns_Blank;
    }
}
