using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Виды таможенных процедур» (записи, действующие на дату из параметров).
    /// </summary>
    [Dictionary]
    public class sprRegime : DateRangeDictionary
    {
        public sprRegime()
        {
            ID = (int)DictionarysID.sprViewDocumentVyvType_Blank;
            Name = "Виды таможенных процедур";
            WindowTypeName = "Broker.SprDlg.DlgRegime";
            TypeEditDlgName = "Broker.SprDlg.DlgRegimeEdit";
            fList = new BindingList<sprRegimeRec>();
            fOriginalList = new BindingList<sprRegimeRec>();
            Load("Regime");
        }

        /// <summary>
        /// Процедура направления direction с кодом code (код без пробелов по краям); null, если
        /// её нет.
        /// </summary>
        public sprRegimeRec GetRec(Direction direction, string code)
        {
            if (code == null)
                return null;
            int dir = direction == BrokerDataClasses.Direction.Import ? 1 : 2;
            foreach (sprRegimeRec rec in fList)
                if (rec.Direction == dir && rec.Code != null && rec.Code.Trim() == code.Trim())
                    return rec;
            return null;
        }

        /// <summary>
        /// Начисляется ли акциз по процедуре; неизвестная процедура - нет.
        /// </summary>
        public bool ExciseExists(Direction direction, string code)
        {
            sprRegimeRec rec = GetRec(direction, code);
            return rec != null && rec.Excise;
        }
    }
}
