/*
 * Identity document issuer record, stored in table ChDocWhoGive.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "ChDocWhoGive")]
    public class sprChDocWhoGiveRec : sprClassifierRec
    {
    }
}
