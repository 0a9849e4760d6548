using System.Collections.Generic;

namespace UnitTests.Domain
{
	/// <summary>Reference of one goods item: its number and its box 47 lines.</summary>
	public class ExpectedGood
	{
		public List<ExpectedG47Item> G47List { get; set; }
		public int GoodyNum { get; set; }
	}
}
