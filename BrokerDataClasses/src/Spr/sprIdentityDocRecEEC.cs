/*
 * Holds one dated record of the EEC identity document kinds, saved to IdentityDocEEC with a key
 * that is not auto-incremented. The grid shows code, filterable name and country, sorted by code.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Виды документов, удостоверяющих личность (ЕАЭС)»: код вида, название,
    /// код раздела (страны).
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "IdentityDocEEC", IsHistoryTable = false)]
    public class sprIdentityDocRecEEC : DateRangeDictionaryRecord
    {
        [DictionaryGridColumn(Name = "Код", Width = 80, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string KindCode { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string DocumentName { get; set; }

        [DictionaryGridColumn(Name = "Страна", Width = 60)]
        [NeedSave]
        public string SectionCode { get; set; }

        public override bool EqualsID(object obj)
        {
            // Identity is the pair of kind code and section code, so one kind code under two
            // sections gives two records; object.Equals counts two nulls as equal.
            return obj is sprIdentityDocRecEEC rec && Equals(rec.KindCode, KindCode) && Equals(rec.SectionCode, SectionCode);
        }
    }
}
