/*
 * Plain classifier record saved to the IdentityDoc table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "IdentityDoc")]
    public class sprIdentityDocRec : sprClassifierRec
    {
    }
}
