using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class GBItem
    {
        /// <summary>
        /// Выбор из справочника «Коды платежей» (8): код платежа строки графы B.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprPaymentCodesRec code)
            {
                PaymentModeCode = code.Code;
                DoPropertyChanged(nameof(PaymentModeCode));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
