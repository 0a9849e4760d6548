/*
 * Customs office record with validity dates, stored in the Customs table under a key it supplies
 * (AutoIncKey is false). Identity is decided by Code alone.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Таможенные органы».
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "Customs", IsHistoryTable = false)]
    public class sprCustomsRec : DateRangeDictionaryRecord
    {
        [DictionaryGridColumn(Name = "Код", Width = 80, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string Code { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        [DictionaryGridColumn(Name = "Код таможни", Width = 80)]
        [NeedSave]
        public string CustomsCode { get; set; }

        [DictionaryGridColumn(Name = "Краткое наименование", Width = 150)]
        [NeedSave]
        public string ShortName { get; set; }

        /// <summary>
        /// Saved, but shown in no grid column.
        /// </summary>
        [NeedSave]
        public string CodeFull { get; set; }

        /// <summary>
        /// Matches another sprCustomsRec only when Code is equal, case-sensitive and untrimmed; two
        /// null codes count as equal. sprCustoms.GetCustomsByCode looks records up more loosely,
        /// trimming and ignoring case.
        /// </summary>
        public override bool EqualsID(object obj)
        {
            return obj is sprCustomsRec rec && Equals(rec.Code, Code);
        }
    }
}
