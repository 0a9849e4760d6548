/*
 * Declares a classifier dictionary of sprTypesCodeForVATWithReduceRec records, identified by its
 * DictionarysID entry and display name.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprTypesCodeForVATWithReduce : sprClassifier<sprTypesCodeForVATWithReduceRec>
    {
        public sprTypesCodeForVATWithReduce()
            : base((int)DictionarysID.sprTypesCodeForVATWithReduce, "Коды ТН ВЭД с пониженным НДС")
        {
        }
    }
}
