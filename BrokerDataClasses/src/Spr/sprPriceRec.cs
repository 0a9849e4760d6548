/*
 * One ActPrice row. The key is a Guid supplied with the row, not generated by the database, and
 * the name is what ToString shows.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Прайс-листы» кассового блока.
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "ActPrice", IsHistoryTable = false)]
    public class sprPriceRec : BaseDictionaryRecord
    {
        [NeedSave]
        public System.Guid ID { get; set; }

        [NeedSave]
        public string Name { get; set; }

        public override bool EqualsID(object obj)
        {
            // Matches only another sprPriceRec with the same Guid, and any other type gives false.
            return obj is sprPriceRec rec && Equals(rec.ID, ID);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
