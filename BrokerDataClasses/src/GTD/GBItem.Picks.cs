using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class GBItem
    {
        /// <summary>
        /// Выбор из справочника «Коды платежей» (8): код платежа строки графы B; из «Видов таможенных
        /// платежей» (35): код вида платежа записи.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprPaymentCodesRec code)
            {
                PaymentModeCode = code.Code;
                DoPropertyChanged(nameof(PaymentModeCode));
            }
            else if (source is sprKVTPRec kind)
            {
                PaymentCode = kind.Code;
                DoPropertyChanged(nameof(PaymentCode));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
