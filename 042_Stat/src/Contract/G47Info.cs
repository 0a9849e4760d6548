/*
 * One payment line: payment and mode codes, amount, displayed rate and an integer payment type.
 */
namespace Stat.Contract
{
    public class G47Info
    {
        public string PaymentModeCode { get; set; }

        public decimal PaymentAmount { get; set; }

        public string RateDisplayed { get; set; }

        public string PaymentCode { get; set; }

        public int PaymentType { get; set; }
    }
}
