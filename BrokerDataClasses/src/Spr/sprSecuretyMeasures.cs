/*
 * Security-measures classifier registered under the sprSecuretyMeasures number and holding
 * sprSecuretyMeasuresRec rows.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprSecuretyMeasures : sprClassifier<sprSecuretyMeasuresRec>
    {
        public sprSecuretyMeasures()
            : base((int)DictionarysID.sprSecuretyMeasures, "Меры обеспечения")
        {
        }
    }
}
