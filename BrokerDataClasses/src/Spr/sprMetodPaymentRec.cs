/*
 * Plain classifier record saved to the PaymentMethods table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "PaymentMethods")]
    public class sprMetodPaymentRec : sprClassifierRec
    {
    }
}
