using BrokerDataClasses;
using BrokerDataClasses.CostCalculation;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.Service;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.ComponentModel;

namespace Tests
{
    /// <summary>
    /// The DTS-1 made from the declaration (its boxes 11-25 and its sheet), and DTS-2 box 8 between
    /// the resolutions: the model MainWindow.CreateDTS1 and the DTS pages run on.
    /// </summary>
    [TestClass]
    public class BrokerH3Tests
    {
        private static GTD Declaration()
        {
            GTD gtd = new GTD();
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
            GTD gtd = Declaration();
            DTS1 dts = new DTS1(gtd, 1, false, null, null);
            dts.Assign(gtd);
            GoodyCost cost = dts.Goodys[0];
            // Box 11a in national currency by the rate of box 22's currency; 25a = 12 + 20 - 24.
            Assert.AreEqual(47000M, cost.G11a_2);
            Assert.AreEqual(47800M, cost.G25a);
            Assert.AreEqual(50000M, cost.CustomsValue);
            Assert.IsTrue(cost.IsErrorCustomsValue);
            Assert.IsTrue(dts.CheckActualDTS(gtd));
            gtd.Goodys[0].g33 = "8471410000";
            Assert.IsFalse(dts.CheckActualDTS(gtd));
        }

        [TestMethod]
        public void Dts1SheetHasAColumnPerGoodAndEditsOnlyEnteredBoxes()
        {
            GTD gtd = Declaration();
            DTS1 dts = new DTS1(gtd, 1, false, null, null);
            dts.Assign(gtd);
            MultiEditorsList3 sheet = new MultiEditorsList3(dts);
            PropertyDescriptorCollection columns = ((ITypedList)sheet).GetItemProperties(null);
            Assert.AreEqual(4, columns.Count);
            Assert.AreEqual(23, sheet.Count);
            columns["Goody0"].SetValue(sheet[15], "300");
            Assert.AreEqual(300M, dts.Goodys[0].G19);
            // Totals (box 25a) are not entered.
            columns["Goody0"].SetValue(sheet[21], "1");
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
            GTDService.TransformDts2Graph8CompatibilityFields(dts);
            Assert.AreEqual("0001234", numbered.PrevDocRegId);
            Assert.AreEqual(new DateTime(2026, 2, 1), numbered.PrevDocDate);
            Assert.AreEqual("50511/050326/0000077", split.DocumentNum);
        }
    }
}
