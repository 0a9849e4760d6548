/*
 * Identification means dictionary, a classifier over sprIdentificationMeansRec records registered
 * under the sprTransGroup31_Blank dictionary ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprIdentificationMeans : sprClassifier<sprIdentificationMeansRec>
    {
        public sprIdentificationMeans()
            : base((int)DictionarysID.sprTransGroup31_Blank, "Средства идентификации")
        {
        }
    }
}
