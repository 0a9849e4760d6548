namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников, которые открывает форма товара ТД (Broker.Transit.eGoods).
    /// </summary>
    public static partial class DictionaryType
    {
        /// <summary>ТН ВЭД (дерево кодов).</summary>
        public const int TNVED = 7;

        /// <summary>Страны (графа 34).</summary>
        public const int CountryCouds = (int)DictionarysID.sprLand;

        /// <summary>Графа 37: режимы (процедуры), как их выбирает заявление.</summary>
        public const int DeliveryType = 9;

        /// <summary>Виды упаковки/груза (код к количеству графы 41).</summary>
        public const int Packing = Directories.dPackingViews;
    }
}
