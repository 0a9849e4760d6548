using System.ComponentModel;
using System.Linq;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Виды платежей».
    /// </summary>
    [Dictionary]
    public class sprPaymentSpecific : BaseDictionary
    {
        public sprPaymentSpecific()
        {
            ID = 42;
            Name = "Виды платежей";
            TypeEditDlgName = "Broker.SprDlg.DlgPaymentSpecific";
            fList = new BindingList<sprPaymentSpecificRec>();
            fOriginalList = new BindingList<sprPaymentSpecificRec>();
            Load("PaymentSpecific");
        }

        /// <summary>
        /// Подлежит ли уплате платёж с этим кодом вида; код, которого нет в справочнике, - нет.
        /// </summary>
        public bool PaymentPayable(string code)
        {
            return fList.Cast<sprPaymentSpecificRec>().Any(r => r.Code == code && r.Payable);
        }
    }
}
