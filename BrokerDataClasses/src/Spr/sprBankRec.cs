/*
 * Record of the Banks dictionary, saved to the Banks table with a counter key. Its grid shows BIK
 * sorted ascending, the name filtered by "contains", then BIN and the address.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Банки»; БИН банка хранится в Okpo.
    /// </summary>
    [SaveClass(AutoIncKey = true, TableName = "Banks", IsHistoryTable = false)]
    public class sprBankRec : BaseDictionaryRecord
    {
        /// <summary>
        /// Assigned by the table counter (AutoIncKey); EqualsID compares records by this value
        /// alone.
        /// </summary>
        [NeedSave]
        public int ID { get; set; }

        [DictionaryGridColumn(Name = "БИК", Width = 100, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string BIK { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        [DictionaryGridColumn(Name = "БИН", Width = 100)]
        [NeedSave]
        public string Okpo { get; set; }

        [DictionaryGridColumn(Name = "Адрес", Width = 250)]
        [NeedSave]
        public string Address { get; set; }

        /// <summary>
        /// Two records are the same entry only when the other object is a sprBankRec with an equal
        /// ID; null or any other type gives false.
        /// </summary>
        public override bool EqualsID(object obj)
        {
            return obj is sprBankRec rec && rec.ID == ID;
        }
    }
}
