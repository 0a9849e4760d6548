/*
 * KDT correction-kind value row stored in the TypeKDTCorrection table with a generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "TypeKDTCorrection")]
    public class sprTypeKDTCorrectionRec : sprTypeCorrectionRec
    {
    }
}
