/*
 * Plain classifier record saved to the IntellectualProperty table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "IntellectualProperty")]
    public class sprIntellectualProperty : sprClassifierRec
    {
    }
}
