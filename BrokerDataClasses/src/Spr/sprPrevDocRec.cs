/*
 * Plain classifier record saved to the PrevDocs table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "PrevDocs")]
    public class sprPrevDocRec : sprClassifierRec
    {
    }
}
