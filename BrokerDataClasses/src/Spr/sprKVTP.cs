/*
 * Customs payment kinds dictionary; its records are edited in the dialog named by TypeEditDlgName.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprKVTP : sprClassifier<sprKVTPRec>
    {
        public sprKVTP()
            : base((int)DictionarysID.sprKVTP, "Виды таможенных платежей")
        {
            TypeEditDlgName = "Broker.SprDlg.DlgPaymentKind";
        }
    }
}
