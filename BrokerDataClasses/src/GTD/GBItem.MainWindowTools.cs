using System;

namespace BrokerDataClasses
{
    public partial class GBItem
    {
        /// <summary>
        /// Код вида платежа (например, 1010, 5060).
        /// </summary>
        public string PaymentModeCode { get; set; }

        /// <summary>
        /// Номер платёжного документа.
        /// </summary>
        public string DocumentNumberPayment { get; set; }

        /// <summary>
        /// Дата платёжного документа (дата платежа).
        /// </summary>
        public DateTime PaymentsDate
        {
            get { return PaymentDate; }
        }
    }
}
