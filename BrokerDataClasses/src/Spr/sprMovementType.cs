/*
 * Goods movement types dictionary, a classifier registered under the sprMoveSpeices_Blank
 * dictionary ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprMovementType : sprClassifier<sprMovementTypeRec>
    {
        public sprMovementType()
            : base((int)DictionarysID.sprMoveSpeices_Blank, "Виды перемещения товаров")
        {
        }
    }
}
