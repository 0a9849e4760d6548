/*
 * Declares a dictionary of sprTypeKTSCorrectionRec records, configured entirely through the
 * sprTypeCorrection base constructor.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprTypeKTSCorrection : sprTypeCorrection<sprTypeKTSCorrectionRec>
    {
        public sprTypeKTSCorrection()
            : base(32, "Код вида корректировки КТС", "TypeKTSCorrection", "Broker.SprDlg.DlgTypeKTSCorrection")
        {
        }
    }
}
