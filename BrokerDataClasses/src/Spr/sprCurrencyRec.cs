/*
 * Currency record keyed by a Guid that the table does not generate (AutoIncKey is false). It holds
 * a numeric code, a letter code, full and short names, and a display order.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Валюты».
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "Currency", IsHistoryTable = false)]
    public class sprCurrencyRec : BaseDictionaryRecord
    {
        /// <summary>
        /// EqualsID uses this key, and sprCurrency.GetCurrencyByID searches by it too.
        /// </summary>
        [NeedSave]
        public System.Guid ID { get; set; }

        [DictionaryGridColumn(Name = "Код", Width = 80, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string Code { get; set; }

        [DictionaryGridColumn(Name = "Буквенный код", Width = 80)]
        [NeedSave]
        public string CodeLat { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        [DictionaryGridColumn(Name = "Краткое наименование", Width = 120)]
        [NeedSave]
        public string ShortName { get; set; }

        /// <summary>
        /// Saved, but not shown as a grid column.
        /// </summary>
        [NeedSave]
        public int ViewOrder { get; set; }

        /// <summary>
        /// Equal when the other object is a sprCurrencyRec with the same Guid. object.Equals
        /// compares the two boxed Guids by value.
        /// </summary>
        public override bool EqualsID(object obj)
        {
            return obj is sprCurrencyRec rec && Equals(rec.ID, ID);
        }
    }
}
