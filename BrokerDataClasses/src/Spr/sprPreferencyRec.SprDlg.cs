/*
 * Adds a saved PaymentSpecific code to the preference record and raises a change notification only
 * when the value actually changes.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    public partial class sprPreferencyRec
    {
        private string fPaymentSpecific;

        /// <summary>Код особенности уплаты (справочник 42); пустая строка - без особенности.</summary>
        [NeedSave]
        public string PaymentSpecific
        {
            get { return fPaymentSpecific; }
            set
            {
                // Ordinal string equality: setting the same code again, or null over null, raises
                // no notification.
                if (fPaymentSpecific == value) return;
                fPaymentSpecific = value;
                DoPropertyChanged("PaymentSpecific");
            }
        }
    }
}
