/*
 * Classifier of who issued an identity document. sprClassifier loads it from the ChDocWhoGive
 * table of its record.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprChDocWhoGive : sprClassifier<sprChDocWhoGiveRec>
    {
        public sprChDocWhoGive()
            : base((int)DictionarysID.ChDocWhoGive, "Кем выдан документ, удостоверяющий личность")
        {
        }
    }
}
