/*
 * Plain classifier record saved to the NoGuaranteeCauses table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "NoGuaranteeCauses")]
    public class sprNoGuaranteeCausesRec : sprClassifierRec
    {
    }
}
