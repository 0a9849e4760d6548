/*
 * Plain classifier record saved to the PaymentKinds table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "PaymentKinds")]
    public class sprKVTPRec : sprClassifierRec
    {
    }
}
