/*
 * One payment entry with its mode code, amount and way code.
 */
namespace Stat.Contract
{
    public class GBItemInfo
    {
        public string PaymentModeCode { get; set; }

        public decimal PaymentAmount { get; set; }

        public string PaymentWayCode { get; set; }
    }
}
