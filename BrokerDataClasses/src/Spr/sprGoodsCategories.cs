/*
 * Goods categories dictionary, a classifier over sprGoodsCategoriesRec records registered under
 * its own dictionary ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprGoodsCategories : sprClassifier<sprGoodsCategoriesRec>
    {
        public sprGoodsCategories()
            : base((int)DictionarysID.sprGoods_Categories, "Категории товаров")
        {
        }
    }
}
