/*
 * A classifier record stored in table TypesCodeForVATWithReduce with an auto-incremented key; it
 * adds no fields.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "TypesCodeForVATWithReduce")]
    public class sprTypesCodeForVATWithReduceRec : sprClassifierRec
    {
    }
}
