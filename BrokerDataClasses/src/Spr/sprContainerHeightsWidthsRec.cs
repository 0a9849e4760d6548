using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "ContainerHeightsWidths")]
    public class sprContainerHeightsWidthsRec : sprClassifierRec
    {
    }
}
