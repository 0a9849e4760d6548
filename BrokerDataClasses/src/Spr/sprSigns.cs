/*
 * Classifier of goods declaration features, registered under sprSigns_Blank and holding
 * sprSignsRec rows.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprSigns : sprClassifier<sprSignsRec>
    {
        public sprSigns()
            : base((int)DictionarysID.sprSigns_Blank, "Особенности декларирования товаров")
        {
        }
    }
}
