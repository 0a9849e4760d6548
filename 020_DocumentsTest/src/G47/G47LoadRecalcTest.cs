/*
 * Loads two saved declarations from the deployed G47 folder into GTD objects and checks fixed
 * figures read back from them: 111 goods, the total number of g47 entries across all goods, and
 * the SumDT of each row of gB. Each test method builds the path, asserts the file exists and loads
 * it. The matching private Check method holds the expected numbers.
 */
using System.Linq;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System.Collections.Generic;
using System.IO;
using UnitTests;

namespace DocumentsTest.G47
{
	[TestClass]
	[DeploymentItem(@"TestDocuments\G47", @"TestDocuments\G47")]
	public class G47LoadRecalcTest : BaseDbTest
	{
		[TestMethod]
		public void G47_LoadTestS148700000001()
		{
			var path = Path.Combine(fDocPath, "G47", "S148700000001.xd3");
			Assert.IsTrue(File.Exists(path));
			var v = new GTD(null, null);

			v.LoadFromFile(path);

			CheckS148700000001(v);
		}

		private static void CheckS148700000001(GTD target)
		{
			var expected = new List<decimal> { 193029, 557779, 564255, 1239, 7308 };
			Assert.AreEqual(111, target.Goodys.Count);

			var gb = target.gB;
			// SelectMany flattens the g47 list of every good, so the count is the grand total over
			// all 111 goods, not a per-good figure.
			var lstG47 = target.Goodys.SelectMany(e => e.g47.List).ToList();
			Assert.AreEqual(326, lstG47.Count, "количество элементов в G47.List не соответсвует!!");
			// The loop follows the rows of gB, so the expected list is matched by row position and
			// must be at least as long as gB.List.
			for (int i = 0; i < gb.List.Count; i++)
			{
				var ch = gb.List[i];
				Assert.AreEqual(expected[i], ch.SumDT, "не совпадают Суммы в графе B. индекс строки " + i);
			}
		}

		[TestMethod]
		public void G47_LoadTestS148700000022()
		{
			var path = Path.Combine(fDocPath, "G47", "S148700000022.xd3");
			Assert.IsTrue(File.Exists(path));
			var v = new GTD(null, null);

			v.LoadFromFile(path);

			CheckS148700000022(v);
		}

		private static void CheckS148700000022(GTD target)
		{
			var expected = new List<decimal> { 246198, 511531, 657806, 1482 };
			Assert.AreEqual(111, target.Goodys.Count);

			var gb = target.gB;
			var lstG47 = target.Goodys.SelectMany(e => e.g47.List).ToList();
			Assert.AreEqual(319, lstG47.Count, "количество элементов в G47.List не соответствует!!");
			for (int i = 0; i < gb.List.Count; i++)
			{
				var ch = gb.List[i];
				Assert.AreEqual(expected[i], ch.SumDT, "не совпадают Суммы в графе B. индекс строки " + i);
			}
		}
	}
}
