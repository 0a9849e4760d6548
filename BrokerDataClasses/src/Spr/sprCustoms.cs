using System.ComponentModel;
using System.Linq;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Таможенные органы» (записи, действующие на дату из параметров).
    /// </summary>
    [Dictionary]
    public class sprCustoms : DateRangeDictionary
    {
        public sprCustoms()
        {
            ID = 14;
            Name = "Таможенные органы";
            WindowTypeName = "Broker.SprDlg.DlgCustoms";
            fList = new BindingList<sprCustomsRec>();
            fOriginalList = new BindingList<sprCustomsRec>();
            Load("Customs");
        }

        /// <summary>
        /// Есть ли код таможенного органа в справочнике на дату справочника.
        /// </summary>
        /// <summary>
        /// Таможенный орган по коду или коду таможни (без учёта регистра и пробелов по краям);
        /// null, если его нет.
        /// </summary>
        public sprCustomsRec GetCustomsByCode(string code)
        {
            if (code == null)
                return null;
            code = code.Trim();
            return fList.Cast<sprCustomsRec>().FirstOrDefault(r =>
                string.Equals(r.Code?.Trim(), code, System.StringComparison.OrdinalIgnoreCase) ||
                string.Equals(r.CustomsCode?.Trim(), code, System.StringComparison.OrdinalIgnoreCase));
        }

        public bool CheckNSI(string code)
        {
            return fList.Cast<sprCustomsRec>().Any(r => r.Code == code);
        }
    }
}
