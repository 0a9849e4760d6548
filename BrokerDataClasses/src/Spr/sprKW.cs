/*
 * Delivery terms dictionary, a classifier over sprKWRec records with its own ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprKW : sprClassifier<sprKWRec>
    {
        public sprKW()
            : base((int)DictionarysID.sprKW, "Условия поставки")
        {
        }
    }
}
