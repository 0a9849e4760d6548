/*
 * Record of a customs value method, stored in CustomsValueMethods.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "CustomsValueMethods")]
    public class sprCustomeEvalukRec : sprClassifierRec
    {
    }
}
