/*
 * A record stored in table TypeKTSCorrection with an auto-incremented key; it adds no fields.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "TypeKTSCorrection")]
    public class sprTypeKTSCorrectionRec : sprTypeCorrectionRec
    {
    }
}
