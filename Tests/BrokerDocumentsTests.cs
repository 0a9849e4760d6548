using System;
using System.IO;
using BrokerDataClasses;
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
    }
}
