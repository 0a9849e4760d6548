/*
 * Language record saved to the Languages table with an auto-increment ID; the grid shows the ISO
 * 639-1 code, sorted ascending, and a filterable name.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Языки»; ID записи хранят участники в NameLang.
    /// </summary>
    [SaveClass(AutoIncKey = true, TableName = "Languages", IsHistoryTable = false)]
    public class sprLanguageRec : BaseDictionaryRecord
    {
        [NeedSave]
        public int ID { get; set; }

        [DictionaryGridColumn(Name = "Код ISO 639-1", Width = 80, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string ISO6391 { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 250, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        public override bool EqualsID(object obj)
        {
            // Matches on ID alone, so two records with equal ID but a different code or name count
            // as the same record.
            return obj is sprLanguageRec rec && rec.ID == ID;
        }
    }
}
