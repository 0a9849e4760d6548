/*
 * Classifier of container types, loaded by sprClassifier from table ContainerTypes.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprContainerTypes : sprClassifier<sprContainerTypesRec>
    {
        public sprContainerTypes()
            : base((int)DictionarysID.sprContainerTypes_Blank, "Типы контейнеров")
        {
        }
    }
}
