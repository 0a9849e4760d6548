/*
 * A classifier record stored in table GoodsLocations with an auto-incremented key; it adds no
 * fields.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "GoodsLocations")]
    public class sprWhereMerchRec : sprClassifierRec
    {
    }
}
