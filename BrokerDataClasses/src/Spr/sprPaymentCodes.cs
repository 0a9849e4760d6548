using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Коды платежей» (код платежа строки графы B).
    /// </summary>
    [Dictionary]
    public class sprPaymentCodes : sprClassifier<sprPaymentCodesRec>
    {
        public sprPaymentCodes()
            : base((int)DictionarysID.sprPaymentCodes, "Коды платежей")
        {
            WindowTypeName = "Broker.SprDlg.DlgPaymentCodes";
            TypeEditDlgName = "Broker.SprDlg.DlgPaymentCodeEdit";
        }
    }
}
