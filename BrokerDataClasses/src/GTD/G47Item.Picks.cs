/*
 * Fills a payment row from a picked directory record. The record's runtime type decides which code
 * field is set; currency and unit picks also set the name field. One change notice follows, and
 * any other record goes to the base class.
 */
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class G47Item
    {
        /// <summary>
        /// Выбор из справочника на странице графы 47: вид платежа, особенность уплаты, валюта и
        /// единица измерения специфической ставки.
        /// </summary>
        public override void Assign(object source)
        {
            switch (source)
            {
                case sprKVTPRec kind:
                    PaymentModeCode = kind.Code;
                    DoPropertyChanged(nameof(PaymentModeCode));
                    break;
                case sprPaymentSpecificRec specific:
                    PaymentCode = specific.Code;
                    DoPropertyChanged(nameof(PaymentCode));
                    break;
                // Currency and unit picks write both the code and the name, but the change notice
                // names only the code property.
                case sprCurrencyRec currency:
                    RateCurrencyCode2 = currency.Code;
                    RateCurrencyName2 = currency.Name;
                    DoPropertyChanged(nameof(RateCurrencyCode2));
                    break;
                case sprUnitsRec unit:
                    RateTNVEDQualifierCode2 = unit.Code;
                    RateTNVEDQualifierName2 = unit.Name;
                    DoPropertyChanged(nameof(RateTNVEDQualifierCode2));
                    break;
                default:
                    base.Assign(source);
                    break;
            }
        }
    }
}
