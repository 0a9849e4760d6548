/*
 * Loads the 4021 declaration and checks its per-good g47 entries against an expected XML file
 * deserialized as ExpectedGTD. SaveG47 writes that same shape from a loaded GTD: the goods count,
 * and for each good its number plus the amount, code, displayed rate and tax base of every g47
 * entry. CheckG47 reads the file back and passes each good to CompareG47Items, which matches
 * entries by position.
 */
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnitTests;
using UnitTests.Domain;

namespace DocumentsTest.G47
{
	[TestClass]
	[DeploymentItem(@"TestDocuments\4021", @"TestDocuments\4021")]
	public class Test4021Proc : BaseDbTest
    {
		[TestMethod]
		public void G47_P4021_CheckRecalcTest4021()
		{
			var path = Path.Combine(fDocPath, "4021", "4021.xd3");
			Assert.IsTrue(File.Exists(path));
			var v = new GTD(null, null);
			v.LoadFromFile(path);

			CheckG47(v, "4021_expected.xml");
		}

		private static void SaveG47(GTD gtd, string xmlfile)
		{
			// The file is written to the root of fDocPath, while CheckG47 reads from the 4021
			// subfolder, so a saved file must be moved there before it can serve as the expected
			// one.
			var fpath = Path.Combine(fDocPath, xmlfile);
			if (File.Exists(fpath))
				File.Delete(fpath);
			ExpectedGTD result = new ExpectedGTD()
			{
				ExpectedGoodys = new System.Collections.Generic.List<ExpectedGood>(),
				CountGoody = gtd.CountGoody,
			};

			foreach (var goody in gtd.Goodys)
			{
				var goos = new ExpectedGood() { G47List = new System.Collections.Generic.List<ExpectedG47Item>(), GoodyNum = goody.GoodyNum };
				foreach (var gx in goody.g47.List)
				{
					goos.G47List.Add(new ExpectedG47Item() { PaymentAmmount = gx.PaymentAmount, PaymentCode = gx.PaymentCode, RateDisplayed = gx.RateDisplayed, TaxBase = gx.TaxBase });
				}
				result.ExpectedGoodys.Add(goos);
			}

			var serial = new XmlSerializer(result.GetType());
			using (XmlWriter xw = XmlWriter.Create(fpath, new XmlWriterSettings { Indent = true }))
			{
				serial.Serialize(xw, result);
			}
		}


		private static void CheckG47(GTD gtd, string xmlfile)
		{
			var fpath = Path.Combine(fDocPath, "4021", xmlfile);
			Assert.IsTrue(File.Exists(fpath), "file not found " + fpath);
			var serial = new XmlSerializer(typeof(ExpectedGTD));
			ExpectedGTD result;
			using (XmlReader xw = XmlReader.Create(fpath))
			{
				result = (ExpectedGTD)serial.Deserialize(xw);
			}
			Assert.IsNotNull(result);

			// This first check covers good 0 only, so both sides need at least one good. The loop
			// below then requires gtd to have at least as many goods as the XML.
			Assert.AreEqual(result.ExpectedGoodys[0].G47List.Count, gtd.Goodys[0].g47.List.Count, string.Format("g47.List.Count не совпадает!"));
			
			Assert.AreEqual(result.CountGoody, gtd.CountGoody, "Count Goody ");
			for (int i = 0; i < result.ExpectedGoodys.Count; i++)
			{
				var goody = gtd.Goodys[i];
				CompareG47Items(result.ExpectedGoodys[i], goody);
			}
		}

		private static void CompareG47Items(ExpectedGood expectedItem, GTDGoody gtdItem)
		{
			Assert.AreEqual(expectedItem.GoodyNum, gtdItem.GoodyNum);
			// The counts must match before the loop, so an extra or missing entry fails here
			// instead of as a wrong index. Only amount, code and tax base are compared, not
			// RateDisplayed.
			Assert.AreEqual(expectedItem.G47List.Count, gtdItem.g47.List.Count);
			for (int i = 0; i < expectedItem.G47List.Count; i++)
			{
				var expectedG47 = expectedItem.G47List[i];
				var actualG47 = gtdItem.g47.List[i];
				Assert.AreEqual(expectedG47.PaymentAmmount, actualG47.PaymentAmount);
				Assert.AreEqual(expectedG47.PaymentCode, actualG47.PaymentCode);
                    Assert.AreEqual(expectedG47.TaxBase, actualG47.TaxBase);
			}
		}

		[TestMethod]
		public void G47_P4021_CheckRecalcCreateNewTest()
		{
		}
	}
}
