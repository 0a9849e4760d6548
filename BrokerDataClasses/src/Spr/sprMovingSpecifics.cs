/*
 * Goods movement specifics dictionary, a classifier registered under the sprMovingSpecifics_Blank
 * dictionary ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprMovingSpecifics : sprClassifier<sprMovingSpecificsRec>
    {
        public sprMovingSpecifics()
            : base((int)DictionarysID.sprMovingSpecifics_Blank, "Особенности перемещения товаров")
        {
        }
    }
}
