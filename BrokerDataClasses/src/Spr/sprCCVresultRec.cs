/*
 * Record of customs value control results, stored in CCVResults.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "CCVResults")]
    public class sprCCVresultRec : sprClassifierRec
    {
    }
}
