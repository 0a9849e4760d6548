/*
 * Deal feature record, stored in table DealFeatures.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "DealFeatures")]
    public class sprDealFeatureRec : sprClassifierRec
    {
    }
}
