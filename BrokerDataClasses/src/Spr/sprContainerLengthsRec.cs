/*
 * Container length record in ContainerLengths. It adds a saved length in millimetres.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "ContainerLengths")]
    public class sprContainerLengthsRec : sprClassifierRec
    {
        [NeedSave]
        public int LengthMillimeters { get; set; }
    }
}
