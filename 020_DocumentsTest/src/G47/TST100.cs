/*
 * An ignored timing check loads each of ten declarations twice into separate GTD objects and runs
 * ReCalcG47 on both copies. It logs how long each run took and compares the g47 results of the two
 * copies with GTDComparer.Compare47GTD.
 */
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.Diagnostics;
using System.IO;
using UnitTests;

namespace DocumentsTest.G47
{
	[TestClass]
	[DeploymentItem(@"TestDocuments\TST-100", @"TestDocuments\TST-100")]
	[Ignore]
	public class TST100 : BaseDbTest
	{
		[TestMethod]
		public void Test()
		{
			// Calling the initializer again is harmless, because it skips the copy when the
			// library is already in place.
			SqliteLoader.ExtractNativeLibrary();

			IsDebuggingRates = true;

			// Files come from the user's Personal folder, not from fDocPath, so TST-100/1.xd3 to
			// 10.xd3 must exist there.
			var fold = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			var files = new[]{
				System.IO.Path.Combine(fold, "TST-100", "1.xd3"),
				System.IO.Path.Combine(fold, "TST-100", "2.xd3"),
				System.IO.Path.Combine(fold, "TST-100", "3.xd3"),
				System.IO.Path.Combine(fold, "TST-100", "4.xd3"),
				System.IO.Path.Combine(fold, "TST-100", "5.xd3"),
				System.IO.Path.Combine(fold, "TST-100", "6.xd3"),
				System.IO.Path.Combine(fold, "TST-100", "7.xd3"),
				System.IO.Path.Combine(fold, "TST-100", "8.xd3"),
				System.IO.Path.Combine(fold, "TST-100", "9.xd3"),
				System.IO.Path.Combine(fold, "TST-100", "10.xd3")
			};


			int num = 1;
			foreach (var f in files)
			{
				Assert.IsTrue(File.Exists(f));

				var orig = new GTD(null, null);
				orig.LoadFromFile(f);

				var expected = new GTD(null, null);
				expected.LoadFromFile(f);

				

				var sw = new System.Diagnostics.Stopwatch();
				Console.WriteLine($"start recalcing expected '{num}'...");
				sw.Start();
				expected.ReCalcG47();

				sw.Stop();
				long t = sw.ElapsedMilliseconds;
				// Integer division drops the remainder, so 1999 ms prints as 1 sec.
				Console.WriteLine($"\t\ttime: {t / 1000} sec");

				Console.WriteLine($"start recalcing orig '{num}'...");
				sw.Restart();
				orig.ReCalcG47();

				sw.Stop();
				t = sw.ElapsedMilliseconds;
				Console.WriteLine($"\t\ttime: {t / 1000} sec");
			 
				GTDComparer.Compare47GTD(expected, orig);

				num++;
			}
		}
	}
}
