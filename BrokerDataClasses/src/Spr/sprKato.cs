/*
 * KATO dictionary, a classifier over sprKatoRec records with its own dictionary ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprKato : sprClassifier<sprKatoRec>
    {
        public sprKato()
            : base((int)DictionarysID.sprKato, "КАТО")
        {
        }
    }
}
