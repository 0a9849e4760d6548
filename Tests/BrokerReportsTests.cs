using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrokerDataClasses.KTS;
using ClosedXML.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Broker;
using BrokerDataClasses;
using BrokerDataClasses.Reports;

namespace Tests
{
    /// <summary>
    /// Broker's reports and forms: the Excel forms filled from their templates (those of the shipped
    /// Templates folder), the inventory of the declaration's documents, the declarants report and
    /// the users a report is chosen for.
    /// </summary>
    [TestClass]
    public class BrokerReportsTests
    {
        [TestMethod]
        public void Kts1Form_TakesTheKtsValuesIntoItsDefinedNames()
        {
            var kts = new KTS2();
            kts.Regime.RegimeCode = "40";
            kts.Goodys.Add(new KTSGoody2 { GoodsTNVEDCode = "8703231981", CustomsCost = 1500.5m });
            kts.Goodys.Add(new KTSGoody2 { GoodsTNVEDCode = "8471300000", CustomsCost = 20m });
            kts.Goodys.Add(new KTSGoody2 { GoodsTNVEDCode = "0101210000", CustomsCost = 7m });
            kts.DeliveryTerms.Code = "FCA";
            kts.Goodys[0].G43.CodePlase = "1";
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                Broker.PrintKTS.ExportMain(kts, BrokerElCopyTests.ShippedTemplate("kts1.xlsx"), file);
                using (var workbook = new XLWorkbook(file))
                {
                    Func<string, string> cell = name => workbook.DefinedNames.First(n => n.Name == name).Ranges.First().FirstCell().GetString();
                    Assert.AreEqual("40", cell("G1"));
                    Assert.AreEqual("8703231981", cell("G33_1"));
                    Assert.AreEqual("8471300000", cell("G33_2"));
                    Assert.AreEqual("1500.5", cell("CustomsCost_1"));
                    // Boxes without a text of their own print their code.
                    Assert.AreEqual("FCA", cell("G20"));
                    Assert.AreEqual("1", cell("G43_1"));
                    Assert.IsFalse(workbook.DefinedNames.Contains("G33_3"));
                }
                // The third goods item goes to the additional sheet.
                Assert.IsTrue(Broker.PrintKTS.MoreThanTwo(kts));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void KdtForm_TakesTheGoodsPriceAndBox47Lines()
        {
            var kdt = new BrokerDataClasses.KDT.KDT();
            var goody = new BrokerDataClasses.KDT.KDTGoody(kdt) { NeedPrint = true };
            goody.g42.Count = 760.25m;
            goody.g47.List.Add(new G47Item(goody.g47) { PaymentModeCode = "5010", TaxBase = 1000m, Rate = 16m, PaymentAmount = 160m, PaymentCode = "ИУ" });
            kdt.Goodys.Add(goody);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                PrintKDT.ExportExcel(kdt, BrokerElCopyTests.ShippedTemplate("kdt.xlsx"), file);
                using (var workbook = new XLWorkbook(file))
                {
                    Func<string, string> cell = name => workbook.DefinedNames.First(n => n.Name == name).Ranges.First().FirstCell().GetString();
                    Assert.AreEqual("760.25", cell("G42_1"));
                    Assert.AreEqual("5010 1000 16 160 ИУ", cell("G47_1"));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The declarants report sums per box-54 filler; declarations without one are left out and listed.
        /// </summary>
        [TestMethod]
        public void DeclarantsReportGroupsByFillerAndListsSkipped()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), skipped = Guid.NewGuid();
            var report = new DeclarantsReport();
            var table = report.Build(new List<(Guid, string, int, decimal)>
            {
                (a, "Иванов П", 2, 100m), (b, "иванов п", 3, 50.5m), (skipped, "", 1, 10m), (Guid.NewGuid(), "Абаев К", 1, 1m)
            });

            Assert.AreEqual(2, table.Rows.Count);
            Assert.AreEqual("Абаев К", table.Rows[0]["Declarant"]);
            Assert.AreEqual(2, table.Rows[1]["DTCount"]);
            Assert.AreEqual(5, table.Rows[1]["GoodsCount"]);
            Assert.AreEqual(150.5m, table.Rows[1]["CustomsCost"]);
            CollectionAssert.AreEqual(new[] { skipped }, report.SkippedDocuments.DocumentIds);
        }

        /// <summary>
        /// The users chosen for a report reach the selection as quoted IDs; all users chosen means no filter.
        /// </summary>
        [TestMethod]
        public void ReportUserSelectionReachesTheQuery()
        {
            Guid u1 = Guid.NewGuid(), u2 = Guid.NewGuid();
            var users = new ReportUserList();
            users.Add(new ReportUser { ID = u1, Name = "A", Checked = true });
            users.Add(new ReportUser { ID = u2, Name = "B", Checked = true });
            Assert.AreEqual("", users.GetUserString());
            Assert.AreEqual("Все пользователи", users.StringValue);

            users[0].Checked = false;
            var copy = new ReportUserList();
            copy.Assign(users);
            CollectionAssert.AreEqual(new[] { u2 }, ReportInfo.ParseUsers(copy.GetUserString()));
            Assert.AreEqual("B", copy.StringValue);
        }

        /// <summary>
        /// The inventory lists each box-44 document once with the goods it belongs to; the mask keeps the codes it begins.
        /// </summary>
        [TestMethod]
        public void NotificationListsEachDocumentOnceAndFollowsTheMask()
        {
            GTD gtd = BrokerDocumentsTests.DeclarationWithTwoGoods();

            var rows = PrintNotification.GetRows(gtd, "");
            Assert.AreEqual(3, rows.Count);
            CollectionAssert.AreEqual(new[] { "1", "04021", null, "INV-1", "02.01.2025", "1, 2" }, rows[0]);

            rows = PrintNotification.GetRows(gtd, "0101; 09");
            Assert.AreEqual(2, rows.Count);
            Assert.AreEqual("C-2", rows[1][3]);
            Assert.AreEqual("2", rows[1][5]);
        }
    }
}
