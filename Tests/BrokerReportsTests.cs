using System;
using System.IO;
using System.Linq;
using BrokerDataClasses.KTS;
using ClosedXML.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// Excel forms of Broker filled from the shipped Templates folder.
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
                    Assert.IsFalse(workbook.DefinedNames.Contains("G33_3"));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
