/*
 * Document kind record with validity dates, stored in DocumentCode without a table counter, and
 * identified by code. The KAZ, RUS, BEL, KGZ and ARM flags appear as narrow grid columns; two
 * print flags are saved without columns.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Коды видов документов».
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "DocumentCode", IsHistoryTable = false)]
    public class sprDocumentCodeRec : DateRangeDictionaryRecord
    {
        [DictionaryGridColumn(Name = "Код", Width = 80, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string Code { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        /// <summary>
        /// Each of these five flags is a separate bool, so any combination can be saved, none set
        /// included.
        /// </summary>
        [DictionaryGridColumn(Name = "KAZ", Width = 40)]
        [NeedSave]
        public bool KAZ { get; set; }

        [DictionaryGridColumn(Name = "RUS", Width = 40)]
        [NeedSave]
        public bool RUS { get; set; }

        [DictionaryGridColumn(Name = "BEL", Width = 40)]
        [NeedSave]
        public bool BEL { get; set; }

        [DictionaryGridColumn(Name = "KGZ", Width = 40)]
        [NeedSave]
        public bool KGZ { get; set; }

        [DictionaryGridColumn(Name = "ARM", Width = 40)]
        [NeedSave]
        public bool ARM { get; set; }

        /// <summary>
        /// PrintName and PrintReport are saved but hidden from the grid.
        /// </summary>
        [NeedSave]
        public bool PrintName { get; set; }

        [NeedSave]
        public bool PrintReport { get; set; }

        /// <summary>
        /// Matches another sprDocumentCodeRec by exact, case-sensitive Code.
        /// sprDocumentCode.GetDocumentCodeByCode trims before comparing, and GetDocsByCodes does
        /// not trim.
        /// </summary>
        public override bool EqualsID(object obj)
        {
            return obj is sprDocumentCodeRec rec && Equals(rec.Code, Code);
        }
    }
}
