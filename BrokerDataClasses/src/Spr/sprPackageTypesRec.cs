/*
 * Plain classifier record saved to the PackageTypes table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "PackageTypes")]
    public class sprPackageTypesRec : sprClassifierRec
    {
    }
}
