/*
 * Plain classifier record saved to the GoodsCategories table with an auto-increment key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "GoodsCategories")]
    public class sprGoodsCategoriesRec : sprClassifierRec
    {
    }
}
