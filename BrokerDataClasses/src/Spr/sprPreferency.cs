/*
 * Customs payment privileges dictionary, whose records are edited in the DlgPreferency dialog.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprPreferency : sprClassifier<sprPreferencyRec>
    {
        public sprPreferency()
            : base((int)DictionarysID.sprKindPrefVed, "Льготы (преференции) по таможенным платежам")
        {
            TypeEditDlgName = "Broker.SprDlg.DlgPreferency";
        }
    }
}
