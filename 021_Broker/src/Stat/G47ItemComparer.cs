/*
 * Treats two G47 items as equal when their payment type, payment mode code and payment code all
 * match, and hashes those same three fields, so the items can be grouped or deduplicated.
 */
using System.Collections.Generic;

namespace Broker.Stat {
    class G47ItemComparer : IEqualityComparer<BrokerDataClasses.G47Item> {

        #region IEqualityComparer<G47Item> Members

        public bool Equals(BrokerDataClasses.G47Item x, BrokerDataClasses.G47Item y) {
            return x.PaymentType == y.PaymentType && x.PaymentModeCode == y.PaymentModeCode && x.PaymentCode == y.PaymentCode;
        }

        public int GetHashCode(BrokerDataClasses.G47Item codeh) {
            // The anonymous type combines the hashes of the same three fields Equals compares, so
            // equal items always get equal hash codes.
            return new {codeh.PaymentType, codeh.PaymentModeCode, codeh.PaymentCode}.GetHashCode();
        }

        #endregion
    }
}
