/*
 * Dictionary of ways to secure customs payments, a classifier registered under the
 * sprProvObesByTransit_Blank dictionary ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprPaymentGuaranteeMethods : sprClassifier<sprPaymentGuaranteeMethodsRec>
    {
        public sprPaymentGuaranteeMethods()
            : base((int)DictionarysID.sprProvObesByTransit_Blank, "Способы обеспечения уплаты таможенных платежей")
        {
        }
    }
}
