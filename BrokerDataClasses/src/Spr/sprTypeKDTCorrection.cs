/*
 * KDT correction-kind dictionary number 53, loaded from TypeKDTCorrection and shown in the
 * Broker.SprDlg.DlgTypeKDTCorrection window.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprTypeKDTCorrection : sprTypeCorrection<sprTypeKDTCorrectionRec>
    {
        public sprTypeKDTCorrection()
            : base(53, "Код вида корректировки КДТ", "TypeKDTCorrection", "Broker.SprDlg.DlgTypeKDTCorrection")
        {
        }
    }
}
