/*
 * An ignored check loads a source declaration and an expected one. On each of the first four goods
 * of the source it sets the three g37 parts and its own g31 StoimSyr, then compares the g47 data
 * of the expected file with the edited source.
 */
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System.IO;
using UnitTests;

namespace DocumentsTest.G47
{
	[TestClass]
	[DeploymentItem(@"TestDocuments\TST-76", @"TestDocuments\TST-76")]
	public class TST76 : BaseDbTest
	{
		[TestMethod]
		[Ignore]
		public void TST76_Proc4021()
		{
			var fileFrom = Path.Combine(fDocPath, "TST-76", "ДТ-1.xd3");
			var expected = Path.Combine(fDocPath, "TST-76", "ДТ-3 изм.xd3");
			Assert.IsTrue(File.Exists(fileFrom));
			Assert.IsTrue(File.Exists(expected));
			var org = new GTD(null, null);
			org.LoadFromFile(fileFrom);
			var target = new GTD(null, null);
			target.LoadFromFile(expected);

			SetProc(org.Goodys[0]);
			// Each good gets a different StoimSyr: 6000, 20000, 30000 and 60000 for goods 0 to 3.
			org.Goodys[0].g31.StoimSyr = 6000;

			SetProc(org.Goodys[1]);
			org.Goodys[1].g31.StoimSyr = 20000;

			SetProc(org.Goodys[2]);
			org.Goodys[2].g31.StoimSyr = 30000;

			SetProc(org.Goodys[3]);
			org.Goodys[3].g31.StoimSyr = 60000;

			GTDComparer.Compare47GTD(target, org);
		}

		private static void SetProc(GTDGoody gTDGoody)
		{
			gTDGoody.g37.G37_1 = "40";
			gTDGoody.g37.G37_2 = "21";
			gTDGoody.g37.G37_3 = "000";
		}
	}
}
