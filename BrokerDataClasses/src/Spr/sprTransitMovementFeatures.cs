/*
 * Classifier of transit movement features, registered under sprMovingSpecificsTransit_Blank and
 * holding sprTransitMovementFeaturesRec rows.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprTransitMovementFeatures : sprClassifier<sprTransitMovementFeaturesRec>
    {
        public sprTransitMovementFeatures()
            : base((int)DictionarysID.sprMovingSpecificsTransit_Blank, "Особенности перемещения транзита")
        {
        }
    }
}
