/*
 * One TransportMarks row for a road vehicle make. The code is the key as supplied; the grid is
 * sorted by code and filtered by name containing the typed text.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Марки транспортных средств».
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "TransportMarks", IsHistoryTable = false)]
    public class sprTransportMarksRec : BaseDictionaryRecord
    {
        [DictionaryGridColumn(Name = "Код", Width = 80, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string Code { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        public override bool EqualsID(object obj)
        {
            // Equality is by Code alone through object.Equals, so two null codes count as the same
            // record. sprTransportMarks.GetMarkCodeByCode looks rows up by the same exact code.
            return obj is sprTransportMarksRec rec && Equals(rec.Code, Code);
        }
    }
}
