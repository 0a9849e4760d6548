/*
 * Vehicle type code classifier registered as number 13, with records edited in the
 * Broker.SprDlg.DlgTransport dialog.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprTransport : sprClassifier<sprTransportRec>
    {
        public sprTransport()
            : base(13, "Коды типов транспортных средств")
        {
            TypeEditDlgName = "Broker.SprDlg.DlgTransport";
        }
    }
}
