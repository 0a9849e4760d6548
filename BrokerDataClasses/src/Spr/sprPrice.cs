/*
 * Registers the cash-desk price-list dictionary as number 51, opened in the
 * Broker.SprDlg.DlgPrices window, and loads its sprPriceRec rows from the ActPrice table into both
 * the working and original lists.
 */
using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Прайс-листы» кассового блока (услуги прайс-листа — справочник 52).
    /// </summary>
    [Dictionary]
    public class sprPrice : BaseDictionary
    {
        public sprPrice()
        {
            ID = 51;
            Name = "Прайс-листы";
            WindowTypeName = "Broker.SprDlg.DlgPrices";
            fList = new BindingList<sprPriceRec>();
            fOriginalList = new BindingList<sprPriceRec>();
            Load("ActPrice");
        }
    }
}
