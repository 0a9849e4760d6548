/*
 * Dictionary of identity document kinds, a classifier over sprIdentityDocRec records registered
 * under its own ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprIdentityDoc : sprClassifier<sprIdentityDocRec>
    {
        public sprIdentityDoc()
            : base((int)DictionarysID.sprIdentityDoc, "Виды документов, удостоверяющих личность")
        {
        }
    }
}
