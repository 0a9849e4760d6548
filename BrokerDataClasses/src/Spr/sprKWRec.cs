/*
 * Plain classifier record saved to the DeliveryTerms table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "DeliveryTerms")]
    public class sprKWRec : sprClassifierRec
    {
    }
}
