using System;
using System.IO;
using BrokerDataClasses;
using BrokerDataClasses.Statement;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using ExpresDoc = BrokerDataClasses.ExpresDT.ExpresDT;

namespace Tests
{
    /// <summary>
    /// The statement window's and the express DT's document rules that run without WPF or a database.
    /// </summary>
    [TestClass]
    public class BrokerH1Tests
    {
        [TestMethod]
        public void StatementG9SumsGoodsInTengeByTheRates()
        {
            StatementDoc doc = new StatementDoc { AutocalcG9 = true, CurrencyCode = "USD" };
            doc.G8.Add(new StatementGoody(doc) { Cost = 10m, CurrencyCode = "USD" });
            doc.G8.Add(new StatementGoody(doc) { Cost = 2.5m, CurrencyCode = "EUR" });
            doc.G8.Add(new StatementGoody(doc) { Cost = 100m, CurrencyCode = "KZT" });
            doc.G8.Add(new StatementGoody(doc) { Cost = 7m, CurrencyCode = "CNY" });
            CollectionAssert.AreEqual(new[] { "USD", "EUR", "KZT", "CNY" }, doc.CreateCurrenyCodesList());
            doc.CurrencyList.List.Add(new CurrencyInfo { Code = "USD", Rate = 4701.23m, Quantity = 10 });
            doc.CurrencyList.List.Add(new CurrencyInfo { Code = "EUR", Rate = 510m, Quantity = 1 });

            doc.CalcG9();
            // CNY has no rate and is left out; KZT counts at face value.
            Assert.AreEqual(4701.23m + 1275m + 100m, doc.G9);

            doc.AutocalcG9 = false;
            doc.G9 = 1m;
            doc.CalcG9();
            Assert.AreEqual(1m, doc.G9);
        }

        [TestMethod]
        public void ExpresDTShipmentsSurviveTheFile()
        {
            ExpresDoc doc = new ExpresDoc { NumID = "17", ObshNaklabnaya = "AWB-1", TotalPageNumber = 2 };
            doc.LoadDefaults();
            Assert.IsFalse(doc.isNeedSave());
            doc.ShipmentInfo[0].IndNakladnaya = "HWB-9";
            doc.ShipmentInfo[0].Consignor.OrganizationName = "Sender LLC";
            doc.ShipmentInfo[0].Goods[0].TNVEDCode = "8471300000";
            doc.Declarant.BIN = "123456789012";
            Assert.IsTrue(doc.isNeedSave());

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xd3");
            try
            {
                doc.SaveToFile(file);
                ExpresDoc loaded = new ExpresDoc();
                bool rebound = false;
                loaded.ResetBindingExpresDT += delegate { rebound = true; };
                loaded.LoadFromFile(file);
                Assert.IsTrue(rebound);
                Assert.AreEqual("17", loaded.NumID);
                Assert.AreEqual("AWB-1", loaded.ObshNaklabnaya);
                Assert.AreEqual("123456789012", loaded.Declarant.BIN);
                Assert.AreEqual(1, loaded.ShipmentInfo.Count);
                Assert.AreEqual("HWB-9", loaded.ShipmentInfo[0].IndNakladnaya);
                Assert.AreEqual("Sender LLC", loaded.ShipmentInfo[0].Consignor.OrganizationName);
                Assert.AreEqual("8471300000", loaded.ShipmentInfo[0].Goods[0].TNVEDCode);
                Assert.AreSame(loaded, loaded.ShipmentInfo[0].Goods[0].MainObject);

                File.WriteAllText(file, "<Root DocumentType=\"9\" />");
                Assert.ThrowsException<Exception>(() => new ExpresDoc().LoadFromFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
