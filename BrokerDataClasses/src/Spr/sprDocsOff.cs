/*
 * Classifier of document codes moved to box 5 of the DTS, loaded from table DocsOff.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprDocsOff : sprClassifier<sprDocsOffRec>
    {
        public sprDocsOff()
            : base((int)DictionarysID.sprDocsOff, "Коды документов для переноса в ДТС гр. 5")
        {
        }
    }
}
