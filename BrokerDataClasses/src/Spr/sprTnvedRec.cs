/*
 * Concrete TN VED tree node loaded from the Tnved table, keyed by Code as supplied rather than by
 * a generated value.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «ТН ВЭД».
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "Tnved", IsHistoryTable = false)]
    public class sprTnvedRec : sprTnvedTree
    {
        [NeedSave]
        public override string Code { get; set; }

        [NeedSave]
        public override string Name { get; set; }

        public override bool EqualsID(object obj)
        {
            // Matches by code only, so two rows with the same code and different date ranges count
            // as the same record.
            return obj is sprTnvedRec rec && Equals(rec.Code, Code);
        }
    }
}
