/*
 * Classifier of container heights and widths. sprClassifier loads it from table
 * ContainerHeightsWidths.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprContainerHeightsWidths : sprClassifier<sprContainerHeightsWidthsRec>
    {
        public sprContainerHeightsWidths()
            : base((int)DictionarysID.sprContainerHIWw_Blank, "Высоты и ширины контейнеров")
        {
        }
    }
}
