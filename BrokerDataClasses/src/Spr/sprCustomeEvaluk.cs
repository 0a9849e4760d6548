/*
 * Classifier of customs value determination methods, loaded by sprClassifier from table
 * CustomsValueMethods.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprCustomeEvaluk : sprClassifier<sprCustomeEvalukRec>
    {
        public sprCustomeEvaluk()
            : base((int)DictionarysID.sprCustomeEvaluk, "Методы определения таможенной стоимости")
        {
        }
    }
}
