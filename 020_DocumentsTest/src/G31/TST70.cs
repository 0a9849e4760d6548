/*
 * Loads a two-item declaration, edits the invoice costs of the first item's goods, and adds a
 * third goods item holding one goods record. It then renders the declaration through the
 * dt_buh_otchet.xml template into buh.xml. The output's ESADout_CUGoods nodes are compared with
 * those of a reference report. The first two nodes are compared by goods number, description and
 * invoice costs, and the third by manufacturer and its InvoiceCostTS attribute. Assertion failures
 * are caught and gathered so every check runs, and a single Assert.Fail reports them all at the
 * end.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Broker;
using Sector.Core;
using UnitTests;
using BrokerDataClasses;
using System.Linq;

using Manifests.Num;
using UsersMGR;
using UnitTests.XMLFilter;
using Include.DGN.num51;
using DocumentsTest.ElCopy;

namespace DocumentsTest.G31
{
		/// <summary>
		/// Тестовый модуль пзФнот-10834
		/// </summary>
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-70", @"TestDocuments\TST-70")]
    public class TST70: BaseDbTest
    {
		[TestMethod]
         public void TST70Test()                         
        {
            var b1921E = Path.Combine(UnitTests.BaseTest.fDocPath, "TST-70", "номер 1.xd3");
            Assert.IsTrue(File.Exists(b1921E));
            var gtdE = new GTD(null, null);
            gtdE.LoadFromFile(b1921E);
            Assert.AreEqual(2, gtdE.GoodyCount);
            // Costs of 45 and 44 are set before export, so the generated report is compared with
            // the reference using these values.
            gtdE.Goodys[0].g31.GoodsGroupDescription.ElGoods[0].OriginalInvoiceCost = 45;
            gtdE.Goodys[0].g31.GoodsGroupDescription.ElGoods[1].OriginalInvoiceCost = 44;
            var newGoody = new GTDGoody(gtdE);
            gtdE.Goodys.Add(newGoody);
            newGoody.g36.Duty.IsChanging = true;
            newGoody.CalcG47Lines(true);
            newGoody.g36.Duty.IsChanging = false;
            Assert.AreEqual(3, gtdE.GoodyCount,"товар не добавился");
            //Add good
            var goodsGroupInformation = new GoodsGroupInformation(gtdE);
            newGoody.g31.GoodsGroupDescription.List.Add(goodsGroupInformation);
            // The test expects an item added to List to appear as exactly one entry in ElGoods.
            Assert.AreEqual(newGoody.g31.GoodsGroupDescription.ElGoods.Count, 1);
            newGoody.g31.GoodsGroupDescription.GoodsDescription = "ТОВАР 4";
            goodsGroupInformation.GoodsName = "ЧЕТЫРЕ";
            // This cost of 45 is what the final check expects as the InvoiceCostTS attribute of
            // the third exported goods node.
            goodsGroupInformation.OriginalInvoiceCost = 45;
            goodsGroupInformation.Manufacturer = "SONY";

            newGoody.g33 = "3305100000";
            newGoody.g34.Code = "DE";
            newGoody.g35 = 20;
            newGoody.g38 = 20;
            /////saves
            string fileNameTest = Path.Combine(UnitTests.BaseTest.fAppPath, @"buh.xml");
            string fileNameTestXML = Path.Combine(UnitTests.BaseTest.fAppPath, @"Templates\dt_buh_otchet.xml");
            var deferredList = new List<SaveObject> { gtdE};
            
            var wrt = new ElDocSaveWrapper();
            wrt.XMLTemplate = fileNameTestXML;
            Assert.IsTrue(wrt.CreateDocument(deferredList, fileNameTest, false, 1), "cant create buh!");
            Assert.IsTrue(File.Exists(fileNameTestXML), "failed create file " + fileNameTest);

            XDocument original = XDocument.Load(Path.Combine(UnitTests.BaseTest.fDocPath, "TST-70", "номер 3.sbuh"));
            XDocument current = XDocument.Load(fileNameTest);

            var listoriginal = XMLCompare2.GetNodeList(original, "ESADout_CUGoods");
            var listcurrent = XMLCompare2.GetNodeList(current, "ESADout_CUGoods");
            // Both reports must hold three goods nodes, one per goods item, before values are
            // compared by index.
            Assert.AreEqual(3, listoriginal.Count);
            Assert.AreEqual(3, listcurrent.Count);
            string FullMessage = "";
            // Only indices 0 and 1 are compared with the reference; the added third item is
            // checked by value after the loop.
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    {         
                        string message;   
                        Assert.IsTrue(XMLCompare2.CompareValues(listoriginal[i], listcurrent[i], "GoodsNumeric", "", out message), message);
                        Assert.IsTrue(XMLCompare2.CompareValues(listoriginal[i], listcurrent[i], "GoodsDescription", "", out message), message);
                        var piHO = XMLCompare2.GetPI(listoriginal[i]);
                        var piHC = XMLCompare2.GetPI(listcurrent[i]);
                        Assert.IsTrue(XMLCompare2.CompareValues(piHO, piHC, "Data", "InvoiceCostTS", out message), message);
                        Assert.IsTrue(XMLCompare2.CompareValues(piHO, piHC, "InvoiceCost", "", out message), message);
                    }
                }
                

                catch (UnitTestAssertException exception)
                {
                    // The failure is recorded with a 1-based goods number, and the loop moves on
                    // to the next item.
                    FullMessage += String.Format("Product:{0} {1}{2}", i + 1, exception.Message, Environment.NewLine);
                }

            }
            try
            {
                // This node comes from the generated report: it is the last goods node, the one
                // the test added.
                var listoriginalPI = listcurrent.Last();
                var originalNode = XMLCompare2.GetNode(listoriginalPI, "Manufacturer");
                Assert.AreEqual("SONY", originalNode.Value);
                var listoriginalPIAttribute = XMLCompare2.GetAttribute(XMLCompare2.GetPI(listoriginalPI), "InvoiceCostTS");
                Assert.AreEqual("45", listoriginalPIAttribute.Value);

            }
            catch (UnitTestAssertException exception)
            {
                FullMessage += String.Format("{0}{1}", exception.Message, Environment.NewLine);
            }
            // Any gathered message fails the test once, listing every mismatch found.
            if (!String.IsNullOrEmpty(FullMessage))
                Assert.Fail(FullMessage);
        }

    }
}
