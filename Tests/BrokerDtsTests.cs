/*
 * Builds declarations in code, turns them into DTS-1 and DTS-2 forms or cost-table results, and
 * asserts the figures each produces. Two helpers supply the declarations: one good priced in
 * dollars, or goods given as (box 42, box 35) pairs under the 42-to-45 cost mode. Several tests
 * write a form to an XML fragment, wrap it in one root element and load it into a fresh object to
 * check what survives the round trip. The rounding test changes the shared AppData round mode and
 * puts the old value back in a finally block, so later tests see it unchanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using BrokerDataClasses;
using BrokerDataClasses.CostCalculation;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.Service;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// The DTS forms and the customs value they rest on: the DTS-1 made from the declaration (its boxes
    /// 11-25 and its sheet: the model MainWindow.CreateDTS1 and the DTS pages run on), DTS-2 box 8
    /// between the resolutions; the cost table's G45-final rounding, the rounding remainder of a row
    /// entered per goods item in a foreign currency, DTS-1 lines kept as saved.
    /// </summary>
    [TestClass]
    public class BrokerDtsTests
    {
        /// <summary>
        /// One good at 100 dollars in box 42, with box 45 at 50000, 1000 in the cost table's box 17
        /// and 200 in box 21; at a rate of 470, box 11a in tenge comes to 47000.
        /// </summary>
        private static GTD DeclarationOfOneGoodInDollars()
        {
            GTD gtd = new GTD();
            // Cleared first so the good added below is the only one and sits at index 0.
            gtd.Goodys.Clear();
            gtd.g22.Currency.Code = "USD";
            gtd.CurrencyList.List.Add(new CurrencyInfo { Code = "USD", Rate = 470M });
            GTDGoody goody = new GTDGoody { g33 = "8471300000", g45 = 50000M, TableCostG17 = 1000M, TableCostG21 = 200M };
            goody.g42.Count = 100M;
            gtd.Goodys.Add(goody);
            return gtd;
        }

        [TestMethod]
        public void Dts1FromTheDeclarationSumsItsBoxesAndChecksAgainstIt()
        {
            GTD gtd = DeclarationOfOneGoodInDollars();
            DTS1 dts = new DTS1(gtd, 1, false, null, null);
            dts.Assign(gtd);
            GoodyCost cost = dts.Goodys[0];
            // Box 11a in national currency by the rate of box 22's currency; 25a = 12 + 20 - 24.
            Assert.AreEqual(47000M, cost.G11a_2);
            // 47000 + 1000 from box 17 - 200 from box 21 = 47800.
            Assert.AreEqual(47800M, cost.G25a);
            Assert.AreEqual(50000M, cost.CustomsValue);
            // The form's 47800 and the declaration's box 45 of 50000 disagree, and the test
            // expects that to be flagged.
            Assert.IsTrue(cost.IsErrorCustomsValue);
            Assert.IsTrue(dts.CheckActualDTS(gtd));
            // Changing the good's box 33 value means the same form no longer matches the
            // declaration.
            gtd.Goodys[0].g33 = "8471410000";
            Assert.IsFalse(dts.CheckActualDTS(gtd));
        }

        [TestMethod]
        public void Dts1SheetHasAColumnPerGoodAndEditsOnlyEnteredBoxes()
        {
            GTD gtd = DeclarationOfOneGoodInDollars();
            DTS1 dts = new DTS1(gtd, 1, false, null, null);
            dts.Assign(gtd);
            MultiEditorsList3 sheet = new MultiEditorsList3(dts);
            PropertyDescriptorCollection columns = ((ITypedList)sheet).GetItemProperties(null);
            // Four columns and 23 rows for one good. The good's column is reached by the name
            // Goody0 and boxes by row index, so row order matters: row 15 is box 19 and row 21 is
            // box 25a.
            Assert.AreEqual(4, columns.Count);
            Assert.AreEqual(23, sheet.Count);
            columns["Goody0"].SetValue(sheet[15], "300");
            Assert.AreEqual(300M, dts.Goodys[0].G19);
            // Totals (box 25a) are not entered.
            columns["Goody0"].SetValue(sheet[21], "1");
            // The typed 1 is ignored, and 25a picks up the new box 19: 47800 + 300 = 48100.
            Assert.AreEqual(48100M, columns["Goody0"].GetValue(sheet[21]));
        }

        [TestMethod]
        public void Dts2Box8KeepsThePreviousDeclarationInBothForms()
        {
            DTSout_CUType dts = new DTSout_CUType(null);
            G44_Data numbered = new G44_Data { DocumentNum = "50511/010226/0001234" };
            G44_Data split = new G44_Data { PrevDocPost = "50511", PrevDocDate = new DateTime(2026, 3, 5), PrevDocRegId = "0000077" };
            dts.G8.List.Add(numbered);
            dts.G8.List.Add(split);
            // Fills each box 8 entry's missing form from the other. A single number of the form
            // post/ddMMyy/reg-id is split into its parts, and separate parts are joined back into
            // that number.
            GTDService.TransformDts2Graph8CompatibilityFields(dts);
            Assert.AreEqual("0001234", numbered.PrevDocRegId);
            // The middle part of the number is read as day, month and two-digit year.
            Assert.AreEqual(new DateTime(2026, 2, 1), numbered.PrevDocDate);
            Assert.AreEqual("50511/050326/0000077", split.DocumentNum);
        }

        [TestMethod]
        public void Dts1_OpenedFromFile_RecalculatesG11aInTengeOnEdit()
        {
            // Rate 2 links box 11a's currency amount (G11a_1) to its tenge amount (G11a_2).
            var dts = new BrokerDataClasses.DTS.DTS1(null, 1, false, null, null) { CurrencyContractRate = 2M };
            dts.Goodys.Add(new GoodyCost { G11a_1 = 1M, G11a_2 = 2M });
            dts.G3.DeliveryTermsStringCode = "FCA";
            dts.G3.DeliveryPlace = "АЛМАТЫ";
            var text = new System.Text.StringBuilder();
            dts.DoSerialize(text);
            var doc = new System.Xml.XmlDocument();
            // LoadXml needs a single root element, so the serialized fragment is wrapped in one.
            doc.LoadXml("<Root>" + text + "</Root>");
            var opened = new BrokerDataClasses.DTS.DTS1(null, 1, false, null, null);
            opened.LoadFromXmlNode(doc.DocumentElement);
            Assert.AreEqual(2M, opened.Goodys[0].G11a_2);
            // Box 3 reads back as the terms code and the place joined by a space.
            Assert.AreEqual("FCA АЛМАТЫ", opened.G3.StringValue);
            opened.Goodys[0].G11a_1 = 5M;
            // Editing the currency amount recomputes the tenge amount: 5 × 2 = 10.
            Assert.AreEqual(10M, opened.Goodys[0].G11a_2);
        }

        /// <summary>
        /// Goods are numbered from 1 in argument order. Box 42 is the price that the 42-to-45 mode
        /// builds box 45 from, and box 35 is the weight.
        /// </summary>
        private static GTD Declaration(params (decimal g42, decimal g35)[] goods)
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            gtd.TableCosts.CalcCostMode = CalcCostMode.cm42to45;
            for (int i = 0; i < goods.Length; i++)
            {
                var goody = new GTDGoody { GoodyNum = i + 1, g35 = goods[i].g35 };
                goody.g42.Count = goods[i].g42;
                gtd.Goodys.Add(goody);
            }
            return gtd;
        }

        [TestMethod]
        public void G45FinalRounding_RoundsEachItemOnce_OldModeKeepsTheRowTotal()
        {
            var settings = AppData.Properties.RoundProperty;
            int oldMode = settings.TableCostRoundMode;
            try
            {
                GTD gtd = Declaration((100000M, 10M), (100000M, 10M));
                // The box 17 total is split evenly between two goods of equal price and weight,
                // 500.025 each.
                gtd.TableCosts.TotalG17.Value = 1000.05M;
                settings.TableCostRoundMode = RoundUtils.G45FinalRoundMode;
                gtd.TableCosts.RecalcGoodys();
                // 100000 + 500.025 is rounded once per item, half away from zero.
                CollectionAssert.AreEqual(new[] { 100500.03M, 100500.03M }, gtd.Goodys.Select(g => g.g45).ToArray());
                // Box 12 sums the rounded items, so it carries the rounding of both: 2 ×
                // 100500.03.
                Assert.AreEqual(201000.06M, gtd.g12);

                settings.TableCostRoundMode = 3;
                gtd.TableCosts.RecalcGoodys();
                // Here the total stays at 200000 + 1000.05 instead of summing the rounded items.
                Assert.AreEqual(201000.05M, gtd.TableCosts.TotalCustomsValue);
            }
            finally
            {
                settings.TableCostRoundMode = oldMode;
            }
        }

        [TestMethod]
        public void ManualRowInCurrency_RemainderGoesToAnItemWithItsOwnCharge_InDts1AndDts2()
        {
            // Item 3 is the heaviest, but has no charge of its own in box 15.
            GTD gtd = Declaration((10M, 5M), (10M, 1M), (10M, 10M));
            gtd.CurrencyList.List.Add(new CurrencyInfo { Code = "USD", Rate = 1.6M });
            gtd.TableCosts.TotalG15.CurrencyCode = "USD";
            // With manual allocation, each good's box 15 share comes from the amount entered for
            // that good.
            gtd.TableCosts.TotalG15.AllocationAlgorithm = BrokerDataClasses.AllocationAlgorithm.Manually;
            gtd.Goodys[0].TableCostG15 = 1.01M;
            gtd.Goodys[1].TableCostG15 = 1.01M;

            // 1.616 rounds to 1.62 per item, the row is 3.23 in tenge: -0.01 goes to item 1.
            decimal[,] shares = gtd.TableCosts.CalcArray(true);
            // Column 6 of the array holds each good's box 15 share in tenge.
            CollectionAssert.AreEqual(new[] { 1.61M, 1.62M, 0M }, Enumerable.Range(0, 3).Select(i => shares[i, 6]).ToArray());
            var dts1 = new DTS1(gtd, 1, false, null, null);
            dts1.Assign(gtd);
            // DTS-1 box 15 takes the same adjusted shares, remainder included.
            CollectionAssert.AreEqual(new[] { 1.61M, 1.62M, 0M }, dts1.Goodys.Select(g => g.G15).ToArray());

            var dts2 = new DTSout_CUType(gtd) { CustomsCostMethodCode = "6", BaseMethodCode = "1" };
            dts2.Assign(gtd);
            // In DTS-2 under method 1, the first good's box 15 share appears as the
            // intellectual-property payment among the additional sums.
            Assert.AreEqual(1.61M, dts2.DTSout_CUGoodsCustomsCost[0].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.IntellectualPropertyPayment);
            // Only goods 1 and 2 carry a currency payment; good 3 had no charge of its own.
            CollectionAssert.AreEqual(new[] { 1, 2 }, dts2.DTSCurrencyPayment.Select(p => p.GoodsNum).ToArray());
        }

        [TestMethod]
        public void Dts1Line_SavedWithG25aFromTheDeclaration_KeepsItOnOpen()
        {
            var dts = new DTS1(null, 1, false, null, null) { USDRate = 3M };
            // Box 25a is flagged as taken from the declaration, whose customs value is 100, while
            // the line's own box 11a in tenge is 90.
            var line = new GoodyCost(dts) { G11a_2 = 90M, CustomsValue = 100M, IsG25aFromGTD = true, IsG25FromXmlData = false };
            var text = new StringBuilder();
            line.DoSerialize(text, false);

            var doc = new XmlDocument();
            doc.LoadXml("<Root>" + text + "</Root>");
            var loaded = new GoodyCost(dts);
            // Reads the line back from the elements under the wrapper root.
            loaded.Desialize(doc.DocumentElement.ChildNodes);

            // The flag survives the load, so 25a is still the declaration's 100 rather than a
            // figure from the line's own boxes.
            Assert.AreEqual(100M, loaded.G25a);
            loaded.IsG25aFromGTD = false;
            loaded.IsG25FromXmlData = true;
            // 90 / 3 by the DTS dollar rate once the line follows its own boxes.
            Assert.AreEqual(30M, loaded.G25b);
        }
    }
}
