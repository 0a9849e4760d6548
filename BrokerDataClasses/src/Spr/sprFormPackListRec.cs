/*
 * Plain classifier record saved to the FormPackList table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "FormPackList")]
    public class sprFormPackListRec : sprClassifierRec
    {
    }
}
