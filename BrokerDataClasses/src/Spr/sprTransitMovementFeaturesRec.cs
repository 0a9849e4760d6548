/*
 * Transit movement feature row stored in the TransitMovementFeatures table with a generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "TransitMovementFeatures")]
    public class sprTransitMovementFeaturesRec : sprClassifierRec
    {
    }
}
