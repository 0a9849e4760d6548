namespace BrokerDataClasses.VTS
{
    /// <summary>
    /// Номера справочников, которые открывает редактор товара КДТ (KDT/egoods); те же, что открывает
    /// для тех же граф редактор товара КДТ-КТС (KDTKTS/eGoods).
    /// </summary>
    public enum KindDictionary
    {
        /// <summary>ТН ВЭД (графа 33).</summary>
        Tnved = DictionaryNameEnum.sprTnved,

        /// <summary>Графа 34: страны.</summary>
        Payments = (int)DictionarysID.sprLand,

        /// <summary>Графа 37: процедуры.</summary>
        Koef40 = (int)DictionarysID.sprViewDocumentVyvType_Blank
    }
}
