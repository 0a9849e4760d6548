/*
 * One customs procedure from the Regime table: a direction stored as 1 or 2, a code, a name, the
 * Sbor, Duty, Excise and NDS flags for which payments are charged, and a preference code for each
 * payment. Records are identified by direction and code together, not by the generated ID.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Таможенная процедура: направление (1 - импорт, 2 - экспорт), код, наименование и какие
    /// платежи по ней начисляются (со своими кодами льгот).
    /// </summary>
    [SaveClass(AutoIncKey = true, TableName = "Regime", IsHistoryTable = false)]
    public partial class sprRegimeRec : DateRangeDictionaryRecord
    {
        [NeedSave]
        public int ID { get; set; }

        /// <summary>
        /// 1 is import and 2 is export; sprRegime.GetRec maps Direction.Import to 1 and every other
        /// direction to 2.
        /// </summary>
        [NeedSave]
        public int Direction { get; set; }

        [DictionaryGridColumn(Name = "Направление", Width = 60)]
        public string Dir
        {
            // Grid label derived from Direction: 1 gives ИМ, 2 gives ЭК, and any other value gives
            // an empty string.
            get { return Direction == 1 ? "ИМ" : Direction == 2 ? "ЭК" : ""; }
        }

        [DictionaryGridColumn(Name = "Код", Width = 50, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string Code { get; set; }

        /// <summary>
        /// Read-only mirror of Code with no grid column; values are written through Code.
        /// </summary>
        public string CodeStr
        {
            get { return Code; }
        }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        [DictionaryGridColumn(Name = "Сбор", Width = 50)]
        [NeedSave]
        public bool Sbor { get; set; }

        [DictionaryGridColumn(Name = "Пошлина", Width = 60)]
        [NeedSave]
        public bool Duty { get; set; }

        [DictionaryGridColumn(Name = "Акциз", Width = 50)]
        [NeedSave]
        public bool Excise { get; set; }

        [DictionaryGridColumn(Name = "НДС", Width = 50)]
        [NeedSave]
        public bool NDS { get; set; }

        [NeedSave]
        public string SborPrefCode { get; set; }

        [NeedSave]
        public string DutyPrefCode { get; set; }

        [NeedSave]
        public string ExcisePrefCode { get; set; }

        [NeedSave]
        public string NDSPrefCode { get; set; }

        public override bool EqualsID(object obj)
        {
            // Two procedures match when the direction is equal and the codes are equal as exact
            // strings, so ID plays no part. GetRec, by contrast, trims codes before comparing.
            return obj is sprRegimeRec rec && rec.Direction == Direction && rec.Code == Code;
        }
    }
}
