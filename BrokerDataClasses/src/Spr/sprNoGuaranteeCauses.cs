/*
 * Dictionary of cases without payment security, a classifier registered under the sprExceptions
 * dictionary ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprNoGuaranteeCauses : sprClassifier<sprNoGuaranteeCausesRec>
    {
        public sprNoGuaranteeCauses()
            : base((int)DictionarysID.sprExceptions, "Случаи непредоставления обеспечения")
        {
        }
    }
}
