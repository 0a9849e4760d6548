/*
 * Plain holder for the method 2 and 3 corrections: five minus and five plus amounts, each group
 * with its own total and border place, plus an overall total. Nothing here computes the totals.
 */
namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Методы 2, 3: корректировки в минус и в плюс с итогами.
    /// </summary>
    public class Method2DealCorrectType
    {
        public decimal MinusQuantityCorrect { get; set; }

        public decimal MinusCommerceCorrect { get; set; }

        public decimal MinusBorderTransportCharges { get; set; }

        public decimal MinusLoadCharges { get; set; }

        public decimal MinusInsuranceCharges { get; set; }

        /// <summary>
        /// Stored as given. TableCosts marks this field, PlusTotalSum and TotalDealCorrect as total
        /// rows, so Allocate leaves them out.
        /// </summary>
        public decimal MinusTotalSum { get; set; }

        public string MinusBorderPlace { get; set; }

        public decimal PlusQuantityCorrect { get; set; }

        public decimal PlusCommerceCorrect { get; set; }

        public decimal PlusBorderTransportCharges { get; set; }

        public decimal PlusLoadCharges { get; set; }

        public decimal PlusInsuranceCharges { get; set; }

        public decimal PlusTotalSum { get; set; }

        public string PlusBorderPlace { get; set; }

        public decimal TotalDealCorrect { get; set; }
    }
}
