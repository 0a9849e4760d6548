using System;
using System.IO;
using System.Linq;
using Broker;
using BrokerDataClasses;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using ClosedXML.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// The corrections of a declaration (KDT/KTS, KTS) as the main window makes and edits them, and their Excel form.
    /// </summary>
    [TestClass]
    public class BrokerH2Tests
    {
        private static GTD Declaration()
        {
            GTD gtd = new GTD();
            gtd.Goodys.Clear();
            foreach (decimal invoice in new[] { 100m, 250m, 40m })
            {
                GTDGoody goody = new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = "8471300000", g38 = 7, g45 = invoice * 2 };
                goody.g42.Count = invoice;
                goody.g47.List.Add(new G47Item(goody.g47) { PaymentModeCode = "2010", PaymentAmount = invoice / 10 });
                gtd.Goodys.Add(goody);
            }
            return gtd;
        }

        [TestMethod]
        public void KdtKtsKeepsTheDeclarationsValuesAsThoseBeforeCorrectionAndDetailsAtTheEnd()
        {
            KDTKTS kdtkts = new KDTKTS();
            kdtkts.Assign(Declaration());
            KDTKTSGoody second = (KDTKTSGoody)kdtkts.Goodys[1];
            Assert.AreEqual(250m, second.g42_prev);
            Assert.AreEqual(500m, second.G45Prev);
            Assert.AreEqual(25m, ((G47KDTKTS)second.g47).PreviousList.Single().PaymentAmount);

            kdtkts.DetailGoody(second);

            KDTKTSGoody detail = (KDTKTSGoody)kdtkts.Goodys.Last();
            Assert.AreEqual(4, kdtkts.Goodys.Count);
            Assert.AreNotEqual(second.ID, detail.ID);
            Assert.AreEqual(250m, detail.g42.Count);
            Assert.AreEqual(0m, detail.g42_prev);
            Assert.AreEqual(0, ((G47KDTKTS)detail.g47).PreviousList.Count);
            Assert.IsTrue(detail.NeedPrint && !second.NeedPrint);
        }

        [TestMethod]
        public void KtsBox43IsCopiedFromTheChosenGoodsAndCleared()
        {
            KTS2 kts = new KTS2();
            kts.Assign(Declaration());
            kts.Goodys[1].G43.CodePlase = "1";
            kts.Goodys[1].G43.CodeR = "2";

            kts.CopyG43(1);
            Assert.IsTrue(kts.Goodys.All(g => g.G43.CodePlase == "1" && g.G43.CodeR == "2"));
            kts.ClearG43();
            Assert.IsTrue(kts.Goodys.All(g => g.G43.CodePlase == null && g.G43.CodeR == null));
        }

        [TestMethod]
        public void PaymentSplitIsValidOnlyWhenItAddsUpToTheSum()
        {
            GBItem item = new GBItem(null) { SumDT = 100m };
            Assert.IsTrue(item.SumDetailValid);
            item.Details.Add(new GBItem(item) { PaymentAmount = 60m });
            Assert.IsFalse(item.SumDetailValid);
            item.Details.Add(new GBItem(item) { PaymentAmount = 40m });
            Assert.IsTrue(item.SumDetailValid);
        }

        [TestMethod]
        public void KtsExcelFormFillsTheTemplatesNamedCellsAndLeavesTheThirdGoodsToTheAdditionalSheet()
        {
            string template = Path.GetTempFileName() + ".xlsx";
            string main = Path.GetTempFileName() + ".xlsx";
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet ws = workbook.AddWorksheet("КТС");
                ws.Cell("A1").Value = "шаблон";
                workbook.DefinedNames.Add("InvoicedCost_2", ws.Range("B2"));
                workbook.DefinedNames.Add("PreviousCustomsCost_1", ws.Range("B3"));
                workbook.SaveAs(template);
            }
            KTS2 kts = new KTS2();
            kts.Assign(Declaration());
            kts.Goodys[1].InvoicedCost = 260m;

            PrintKTS.ExportMain(kts, template, main);

            using (XLWorkbook workbook = new XLWorkbook(main))
            {
                IXLWorksheet ws = workbook.Worksheet(1);
                Assert.AreEqual("260", ws.Cell("B2").GetString());
                Assert.AreEqual("200", ws.Cell("B3").GetString());
                Assert.AreEqual("шаблон", ws.Cell("A1").GetString());
            }
            Assert.IsTrue(PrintKTS.MoreThanTwo(kts));
        }
    }
}
