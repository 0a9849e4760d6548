/*
 * Classifier of temporary import period codes, registered under sprTimeImport and holding
 * sprTimeImportRec rows.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprTimeImport : sprClassifier<sprTimeImportRec>
    {
        public sprTimeImport()
            : base((int)DictionarysID.sprTimeImport, "Коды срока временного ввоза")
        {
        }
    }
}
