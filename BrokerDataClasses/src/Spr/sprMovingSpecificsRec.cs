/*
 * Plain classifier record saved to the MovingSpecifics table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "MovingSpecifics")]
    public class sprMovingSpecificsRec : sprClassifierRec
    {
    }
}
