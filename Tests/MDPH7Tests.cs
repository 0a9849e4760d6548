using System;
using System.Collections.Generic;
using System.IO;
using BrokerDataClasses.ElDoc;
using Sector.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    using BrokerDataClasses.MDP;

    /// <summary>
    /// 018_MDP's imports: an electronic copy read back through the carnet's template (the same one
    /// ElDocSave writes it by), and a specification's goods into one shipment.
    /// </summary>
    [TestClass]
    public class MDPH7Tests
    {
        // Where GetPathMDP looks (under Mono the program folder comes without its closing slash).
        private static readonly string TemplateDir = Core.FileUtils.GetPath() + "Templates";

        [ClassInitialize]
        public static void WriteTemplate(TestContext context)
        {
            Directory.CreateDirectory(TemplateDir);
            File.WriteAllText(Path.Combine(TemplateDir, "MDP.xml"), "<CUTIR_Carnet><TIRID Property=\"TIRID\"/><Total Property=\"TotalInvocesCost\"/>" +
                "<TIRShipment Property=\"ShipmentInfo\"><Places Property=\".TotalPlacesQuantity\"/><TIRGoods Property=\".Goods\"><Code Property=\".TNVEDCode\"/>" +
                "<Net Property=\".NetWeight\"/><Cur Property=\".Currency.Code\"/></TIRGoods></TIRShipment></CUTIR_Carnet>");
        }

        [TestMethod]
        public void ElectronicCopyIsReadBackIntoANewCarnet()
        {
            MDP mdp = new MDP { TIRID = "XA123", TotalInvocesCost = 12.5m };
            mdp.ShipmentInfo[0].Goods[0].TNVEDCode = "8703210000";
            mdp.ShipmentInfo[0].Goods[0].Currency.Code = "EUR";
            mdp.ShipmentInfo.Add(new ShipmentInfo(mdp) { TotalPlacesQuantity = 4 });
            mdp.ShipmentInfo[1].Goods[0].NetWeight = 7.25m;
            mdp.ShipmentInfo[1].Goods.Add(new MDPGoods(mdp) { TNVEDCode = "0101210000" });
            string file = Path.GetTempFileName();
            try
            {
                new ElDocSave { XMLTemplate = Path.Combine(TemplateDir, "MDP.xml") }.CreateDocument(new List<SaveObject> { mdp }, file);
                MDP loaded = new MDP();
                loaded.ImportElCopy(file);
                Assert.AreEqual("XA123", loaded.TIRID);
                Assert.AreEqual(12.5m, loaded.TotalInvocesCost);
                Assert.AreEqual(2, loaded.ShipmentInfo.Count);
                Assert.AreEqual("EUR", loaded.ShipmentInfo[0].Goods[0].Currency.Code);
                Assert.AreEqual(4m, loaded.ShipmentInfo[1].TotalPlacesQuantity);
                Assert.AreEqual(7.25m, loaded.ShipmentInfo[1].Goods[0].NetWeight);
                Assert.AreEqual("0101210000", loaded.ShipmentInfo[1].Goods[1].TNVEDCode);
                Assert.AreSame(loaded, loaded.ShipmentInfo[1].Goods[1].MainObject);

                // Any other XML is refused before the carnet changes.
                File.WriteAllText(file, "<Root/>");
                Assert.ThrowsException<Exception>(() => loaded.ImportElCopy(file));
                Assert.AreEqual(2, loaded.ShipmentInfo.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void SpecificationReplacesTheGoodsOfOneShipment()
        {
            MDP mdp = new MDP();
            mdp.ShipmentInfo.Add(new ShipmentInfo(mdp));
            mdp.ShipmentInfo[1].Goods[0].TNVEDCode = "kept";
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "<Spec><List><TIRGoods><Code>8703210000</Code><Net>1.5</Net></TIRGoods><TIRGoods><Code>0101210000</Code></TIRGoods></List></Spec>");
                mdp.ImportVED(file, mdp.ShipmentInfo[0]);
                Assert.AreEqual(2, mdp.ShipmentInfo[0].Goods.Count);
                Assert.AreEqual(1.5m, mdp.ShipmentInfo[0].SumNetWeight);
                Assert.AreEqual("0101210000", mdp.ShipmentInfo[0].Goods[1].TNVEDCode);
                Assert.AreEqual("kept", mdp.ShipmentInfo[1].Goods[0].TNVEDCode);

                // A file without goods leaves the shipment as it was.
                File.WriteAllText(file, "<Spec/>");
                Assert.ThrowsException<Exception>(() => mdp.ImportVED(file, mdp.ShipmentInfo[0]));
                Assert.AreEqual(2, mdp.ShipmentInfo[0].Goods.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
