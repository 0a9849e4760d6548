namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников граф КТС (AppData.Dictionarys.GetDictionary); те же, что открывают графы ДТ (GTDMain).
    /// </summary>
    public static class DictNames
    {
        /// <summary>Код вида корректировки КТС (sprTypeKTSCorrection).</summary>
        public const int TypeKTSCorrection = DictionaryName.Dic_TypeKTS;

        /// <summary>Графа 20: условия поставки.</summary>
        public const int Term_20graf = 25;

        /// <summary>Графа 7: виды перемещения товаров (sprMovementType).</summary>
        public const int Type_of_transfer = (int)DictionarysID.sprMoveSpeices_Blank;

        /// <summary>Графа 22: валюты.</summary>
        public const int Currency_edkvotes = (int)DictionarysID.sprValuta;

        /// <summary>Графа 24, первая часть.</summary>
        public const int Kind_restict_transact_crit = 46;

        /// <summary>Графа 24, вторая часть.</summary>
        public const int Kind_transfer_benefic = 45;

        public const int TNVED = DictionaryName.Spr_Tnved;

        public const int Country_region = DictionaryName.Spr_Country;

        /// <summary>Графа 37: процедуры (sprRegime).</summary>
        public const int Fu_decl = DictionaryName.Spr_Procedure;
    }
}
