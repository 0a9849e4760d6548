/*
 * Classifier of prohibition signs, registered under the sprSignsProhibitions number and holding
 * sprSignsProhibitionsRec rows.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprSignsProhibitions : sprClassifier<sprSignsProhibitionsRec>
    {
        public sprSignsProhibitions()
            : base((int)DictionarysID.sprSignsProhibitions, "Признаки запретов")
        {
        }
    }
}
