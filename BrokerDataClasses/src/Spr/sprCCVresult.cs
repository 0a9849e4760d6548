/*
 * Classifier of customs value control results. sprClassifier loads it from CCVResults, the table
 * named on sprCCVresultRec.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprCCVresult : sprClassifier<sprCCVresultRec>
    {
        public sprCCVresult()
            : base((int)DictionarysID.sprCCVresult, "Результаты контроля таможенной стоимости")
        {
        }
    }
}
