namespace UnitTests.Domain
{
	/// <summary>Reference of one box 47 line: payment code, amount, tax base and the rate as shown.</summary>
	public class ExpectedG47Item
	{
		public decimal PaymentAmmount { get; set; }
		public string PaymentCode { get; set; }
		public string RateDisplayed { get; set; }
		public decimal TaxBase { get; set; }
	}
}
