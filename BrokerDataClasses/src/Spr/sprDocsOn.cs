/*
 * Classifier of document codes moved to box 4 of the DTS, loaded from table DocsOn.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprDocsOn : sprClassifier<sprDocsOnRec>
    {
        public sprDocsOn()
            : base((int)DictionarysID.sprDocsOn, "Коды документов для переноса в ДТС гр. 4")
        {
        }
    }
}
