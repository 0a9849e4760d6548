using System.Collections.Generic;

namespace UnitTests.Domain
{
	/// <summary>Reference of a declaration's payments (XML-serialised, e.g. 4021_expected.xml).</summary>
	public class ExpectedGTD
	{
		public List<ExpectedGood> ExpectedGoodys { get; set; }
		public int CountGoody { get; set; }
	}
}
