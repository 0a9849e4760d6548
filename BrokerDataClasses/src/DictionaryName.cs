namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников, которые страницы КТС открывают по имени (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static class DictionaryName
    {
        public const int Spr_Tnved = DictionaryNameEnum.sprTnved;

        public const int Spr_Country = (int)DictionarysID.sprLand;

        /// <summary>Виды таможенных процедур (sprRegime).</summary>
        public const int Spr_Procedure = (int)DictionarysID.sprViewDocumentVyvType_Blank;

        /// <summary>Код вида корректировки КТС (sprTypeKTSCorrection).</summary>
        public const int Dic_TypeKTS = 32;
    }
}
