/*
 * Container height and width record in ContainerHeightsWidths. It adds a width and a height in
 * millimetres that are saved but have no grid column.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "ContainerHeightsWidths")]
    public class sprContainerHeightsWidthsRec : sprClassifierRec
    {
        [NeedSave]
        public int WidthMillimeters { get; set; }

        [NeedSave]
        public int HeightMillimeters { get; set; }
    }
}
