/*
 * Plain classifier record saved to the MovementTypes table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "MovementTypes")]
    public class sprMovementTypeRec : sprClassifierRec
    {
    }
}
