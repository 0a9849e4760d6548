/*
 * A units-of-measure record keyed by a GUID (AutoIncKey is off), with code, name and short name,
 * each saved and shown as a grid column sorted by code. sprUnits finds records by trimmed Code, or
 * by trimmed Name or ShortName ignoring case.
 */
using System;
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Единицы измерения».
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "Units", IsHistoryTable = false)]
    public class sprUnitsRec : DateRangeDictionaryRecord
    {
        [NeedSave]
        public Guid ID { get; set; }

        [DictionaryGridColumn(Name = "Код", Width = 60, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string Code { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 250, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        [DictionaryGridColumn(Name = "Краткое наименование", Width = 100)]
        [NeedSave]
        public string ShortName { get; set; }

        /// <summary>
        /// Two records count as the same entry when their ID values are equal; code and names are
        /// not compared.
        /// </summary>
        public override bool EqualsID(object obj)
        {
            return obj is sprUnitsRec rec && Equals(rec.ID, ID);
        }
    }
}
