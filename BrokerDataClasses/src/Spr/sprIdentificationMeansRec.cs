/*
 * Plain classifier record saved to the IdentificationMeans table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "IdentificationMeans")]
    public class sprIdentificationMeansRec : sprClassifierRec
    {
    }
}
