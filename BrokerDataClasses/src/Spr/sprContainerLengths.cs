/*
 * Classifier of container lengths, loaded by sprClassifier from table ContainerLengths.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprContainerLengths : sprClassifier<sprContainerLengthsRec>
    {
        public sprContainerLengths()
            : base((int)DictionarysID.sprContainerLengths_Blank, "Длины контейнеров")
        {
        }
    }
}
