/*
 * One PricingGroups row keyed by a database-generated integer. The name is its only grid column,
 * sorted ascending, and is also what ToString returns.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Группа цен справочника условных цен.
    /// </summary>
    [SaveClass(AutoIncKey = true, TableName = "PricingGroups", IsHistoryTable = false)]
    public class sprPricingGroupsRec : BaseDictionaryRecord
    {
        [NeedSave]
        public int ID { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }

        public override bool EqualsID(object obj)
        {
            // Identity is the integer ID alone, so two groups with the same name but different IDs
            // stay distinct.
            return obj is sprPricingGroupsRec rec && rec.ID == ID;
        }
    }
}
