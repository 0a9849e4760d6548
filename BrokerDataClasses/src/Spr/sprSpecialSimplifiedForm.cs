/*
 * Classifier of special simplification kinds, registered under sprSpesUproshenia and holding
 * sprSpecialSimplifiedFormRec rows.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprSpecialSimplifiedForm : sprClassifier<sprSpecialSimplifiedFormRec>
    {
        public sprSpecialSimplifiedForm()
            : base((int)DictionarysID.sprSpesUproshenia, "Виды специальных упрощений")
        {
        }
    }
}
