/*
 * An ignored check loads a source declaration and an expected one. It sets the same four g36
 * payment codes on the first four goods of the source, then compares the g47 data of the expected
 * file with the edited source.
 */
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System.IO;
using UnitTests;

namespace DocumentsTest.G47
{
	[TestClass]
	[DeploymentItem(@"TestDocuments\TST-75", @"TestDocuments\TST-75")]
	public class TST75 : BaseDbTest
	{
		[TestMethod]
		[Ignore]
		public void TST75_ChangePref()
		{
			var fileFrom = Path.Combine(fDocPath, "TST-75", "ДТ-2.xd3");
			var expected = Path.Combine(fDocPath, "TST-75", "ДТ-2 изм.xd3");
			Assert.IsTrue(File.Exists(fileFrom));
			Assert.IsTrue(File.Exists(expected));
			var org = new GTD(null, null);
			org.LoadFromFile(fileFrom);
			var target = new GTD(null, null);
			target.LoadFromFile(expected);

			// The source file must hold at least four goods, or the indexing throws.
			SetPref(org.Goodys[0]);
			SetPref(org.Goodys[1]);
			SetPref(org.Goodys[2]);
			SetPref(org.Goodys[3]);

			GTDComparer.Compare47GTD(target, org);
		}

		private static void SetPref(GTDGoody gTDGoody)
		{
			gTDGoody.g36.Tax.Code = "ОО";
			gTDGoody.g36.Duty.Code = "МД";
			gTDGoody.g36.Excise.Code = "Z";
			gTDGoody.g36.NDS.Code = "ОО";
		}
	}
}
