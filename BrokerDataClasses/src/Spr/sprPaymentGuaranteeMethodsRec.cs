/*
 * Plain classifier record saved to the PaymentGuaranteeMethods table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "PaymentGuaranteeMethods")]
    public class sprPaymentGuaranteeMethodsRec : sprClassifierRec
    {
    }
}
