/*
 * Deal character record with a code and a name. It is stored in DealCharacter without a table
 * counter, and records are the same when their codes are equal.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Характер сделки».
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "DealCharacter", IsHistoryTable = false)]
    public class sprDealCharacterRec : BaseDictionaryRecord
    {
        [NeedSave]
        public string Code { get; set; }

        [NeedSave]
        public string Name { get; set; }

        public override bool EqualsID(object obj)
        {
            return obj is sprDealCharacterRec rec && Equals(rec.Code, Code);
        }
    }
}
