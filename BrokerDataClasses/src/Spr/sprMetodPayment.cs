/*
 * Payment methods dictionary, a classifier over sprMetodPaymentRec records with its own dictionary
 * ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprMetodPayment : sprClassifier<sprMetodPaymentRec>
    {
        public sprMetodPayment()
            : base((int)DictionarysID.sprMetodPayment, "Способы уплаты")
        {
        }
    }
}
