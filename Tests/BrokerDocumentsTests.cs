using System;
using System.IO;
using BrokerDataClasses;
using BrokerDataClasses.Statement;
using BrokerDataClasses.Transit;
using Sector.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// Broker's other documents (DTS, statement, MDP carnet, transit declaration): their pages are
    /// WPF, so what runs here is the document model the pages bind, saved and read back.
    /// </summary>
    [TestClass]
    public class BrokerDocumentsTests
    {
        [TestMethod]
        public void TransitGoodsBoxesSurviveTheFile()
        {
            TD td = new TD((SaveObject)null) { MovementFeature = "МДП" };
            TDGoody goody = new TDGoody { MainObject = td, GoodyNum = 1 };
            td.Goodys.Add(goody);
            // As the goods form (Broker.Transit.eGoods) edits them.
            goody.G34Code = "CN";
            goody.g35 = 120.5m;
            goody.g37.G37_1 = "80";
            goody.g37.G37_3 = "000";
            goody.g41.CountValue = 3;
            goody.g42.Currency.Code = "USD";
            goody.g42.Count = 999.99m;
            goody.RestrictionSign_lorlavio = "ЛР;ЗП";
            goody.g44.List.Add(new G44_Data { DocumentCode = "02015" });
            // A second MDP part is opened only once the first is in use.
            Assert.IsTrue(td.IsAllowAddMdpNumPart());
            goody.MDP_PartNumber = td.GetNextMdpNumPart();
            Assert.AreEqual(2, goody.MDP_PartNumber);
            td.Goodys.Add(new TDGoody { MainObject = td, GoodyNum = 2 });
            Assert.IsFalse(new TD((SaveObject)null) { MdpPartCount = 2 }.IsAllowAddMdpNumPart());

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xt3");
            try
            {
                td.SaveToFile(file, FileType.TTD);
                TD loaded = new TD((SaveObject)null);
                loaded.LoadFromFile(file);
                TDGoody g = loaded.Goodys[0];
                Assert.AreEqual("CN", g.G34Code);
                Assert.AreEqual(120.5m, g.g35);
                Assert.AreEqual("80", g.g37.G37_1);
                Assert.AreEqual("000", g.g37.G37_3);
                Assert.AreEqual(3m, g.g41.CountValue);
                Assert.AreEqual("USD", g.g42.Currency.Code);
                Assert.AreEqual(999.99m, g.g42.Count);
                Assert.AreEqual("ЛР;ЗП", g.RestrictionSign_sum);
                Assert.AreEqual("02015", g.g44.List[0].DocumentCode);
                Assert.AreEqual(2, g.MDP_PartNumber);
                CollectionAssert.AreEqual(new[] { 1, 2 }, loaded.MdpNumParts);
                Assert.AreEqual(1, loaded.Goodys[1].MDP_PartNumber);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void StatementBoxesAndGoodsSurviveTheFile()
        {
            StatementDoc doc = new StatementDoc { Number1 = "55301", G1 = "ДГД по г. Алматы", G6_inoutInx = 1, G9 = 1500m, DocumentType = 2 };
            doc.Date = new DateTime(2026, 5, 4);
            doc.G8.Add(new StatementGoody(doc) { Name = "Насос", Tnved = "841370", QtyMain = 2, Cost = 310.5m, CurrencyCode = "EUR" });
            doc.G7DocList.Add(new DocInfo(doc) { DocName = "Инвойс", DocNumber = "INV-7" });
            // The page's dictionary pick: the chosen record reaches the page through Assign.
            StatementSprObject spr = new StatementSprObject { Key = doc.G1 };
            spr.Assign("rec");
            Assert.AreEqual("rec", spr.SprRec);

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".st3");
            try
            {
                doc.SaveToFile(file);
                StatementDoc loaded = new StatementDoc();
                loaded.LoadFromFile(file);
                Assert.AreEqual("55301", loaded.Number1);
                Assert.AreEqual("ДГД по г. Алматы", loaded.G1);
                Assert.AreEqual(1, loaded.G6_inoutInx);
                Assert.AreEqual(1500m, loaded.G9);
                Assert.AreEqual(2, loaded.DocumentType);
                Assert.AreEqual(doc.Date, loaded.Date);
                Assert.AreEqual("841370", loaded.G8[0].Tnved);
                Assert.AreEqual(310.5m, loaded.G8[0].Cost);
                Assert.AreSame(loaded, loaded.G8[0].MainObject);
                Assert.AreEqual("INV-7", loaded.G7DocList[0].DocNumber);

                File.WriteAllText(file, "<Root DocumentType=\"0\"><StatementDoc /></Root>");
                Assert.ThrowsException<Exception>(() => new StatementDoc().LoadFromFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
