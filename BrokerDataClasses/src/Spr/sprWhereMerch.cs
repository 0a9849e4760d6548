/*
 * Declares a classifier dictionary of sprWhereMerchRec records, identified by
 * DictionarysID.sprWhereMerch and its display name.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprWhereMerch : sprClassifier<sprWhereMerchRec>
    {
        public sprWhereMerch()
            : base((int)DictionarysID.sprWhereMerch, "Места нахождения товаров")
        {
        }
    }
}
