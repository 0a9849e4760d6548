/*
 * Runs the carnet model without its windows. ClassInitialize writes an MDP.xml template into the
 * Templates folder next to the program before any test runs. The read-back test writes a copy by
 * that template and reads it into a new carnet. The specification file in the import test uses the
 * same element names as the template. The list test goes through ManagerTests.ListRow and needs a
 * database. Each test that writes temp files deletes them in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BrokerDataClasses.ElDoc;
using Sector.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses;

namespace Tests
{
    // Inside the namespace: a referenced MDP assembly's namespace MDP would hide the type at file level.
    using BrokerDataClasses.MDP;

    /// <summary>
    /// 018_MDP: its own files are WPF windows (and a list that needs SQL Server), so what runs here
    /// is the carnet document they rest on: the .xd3 file that "save to file", "open from file"
    /// and autosave recovery use, and the shipment totals the summary window shows; and its imports:
    /// an electronic copy read back through the carnet's template (the same one ElDocSave writes it
    /// by), and a specification's goods into one shipment.
    /// </summary>
    [TestClass]
    public class MDPTests
    {

        [TestMethod]
        public void ElectronicCopyFollowsTheTemplate()
        {
            // A new MDP already holds one shipment with one good, which the test fills before
            // adding a second good.
            MDP mdp = new MDP();
            mdp.TIRID = "12345678";
            mdp.ShipmentInfo[0].Goods[0].TNVEDCode = "8703210000";
            mdp.ShipmentInfo[0].Goods.Add(new MDPGoods(mdp) { TNVEDCode = "8703220000" });
            string template = Path.GetTempFileName();
            string copy = Path.GetTempFileName();
            try
            {
                // Elements name the output, and Property binds each one to a document property. A
                // leading dot makes the path relative to the current item of the enclosing
                // collection. minOccurs="0" lets an empty value be left out.
                File.WriteAllText(template, "<CUTIR_Carnet Object=\"MDP\"><TIRID Property=\"TIRID\"/><Comment minOccurs=\"0\" Property=\"Comment\"/>" +
                    "<Shipment Property=\"ShipmentInfo\"><Goods Property=\".Goods\"><Code Property=\".TNVEDCode\"/></Goods></Shipment><Seal Property=\"SealNumber\"/></CUTIR_Carnet>");
                ElDocSave saver = new ElDocSave();
                saver.XMLTemplate = template;
                // The write goes on despite the unknown path: the missing Seal path is counted in
                // ErrorCount instead of stopping the document.
                Assert.IsFalse(saver.CreateDocument(new List<SaveObject> { mdp }, copy));

                XElement root = XDocument.Load(copy).Root;
                Assert.AreEqual("12345678", root.Element("TIRID").Value);
                Assert.IsNull(root.Element("Comment"));
                // Each item of the Goods collection becomes its own Goods element, in list order.
                CollectionAssert.AreEqual(new[] { "8703210000", "8703220000" }, root.Element("Shipment").Elements("Goods").Select(g => g.Element("Code").Value).ToArray());
                // A path the document lacks is reported, as the FLK window lists it.
                Assert.AreEqual(1, saver.ErrorCount);
                Assert.AreEqual("Seal", saver.ErrorList[0].Component);
            }
            finally
            {
                File.Delete(template);
                File.Delete(copy);
            }
        }

        [TestMethod]
        public void FileOfAnotherDocumentTypeIsRefused()
        {
            string file = Path.GetTempFileName();
            try
            {
                // The file carries the .xd3 root attributes but is not a carnet file.
                File.WriteAllText(file, "<Root DocumentType=\"1\" Date=\"01.01.2024\" Version=\"1\" FileType=\"2\"><NumID>7</NumID></Root>");
                MDP mdp = new MDP();
                Exception error = Assert.ThrowsException<Exception>(() => mdp.LoadFromFile(file));
                StringAssert.Contains(error.Message, "МДП");
                Assert.IsNull(mdp.NumID);
                // The refused load leaves the carnet untouched: NumID stays null and nothing is
                // marked for saving.
                Assert.IsFalse(mdp.isNeedSave());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void ShipmentTotalsFollowTheirGoods()
        {
            MDP mdp = new MDP();
            ShipmentInfo shipment = mdp.ShipmentInfo[0];
            List<string> changed = new List<string>();
            // Every PropertyChanged name is recorded, so the test can see which totals the
            // shipment announced.
            shipment.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Totals add up over all goods: net 10 + 5 = 15, gross 12 + 6 = 18, places 0 + 2 = 2.
            shipment.Goods[0].NetWeight = 10;
            shipment.Goods[0].GrossWeight = 12;
            shipment.Goods.Add(new MDPGoods(mdp) { NetWeight = 5, GrossWeight = 6, PlacesQuantity = 2 });

            Assert.AreEqual(15m, shipment.SumNetWeight);
            Assert.AreEqual(18m, shipment.SumGrossWeight);
            Assert.AreEqual(2m, shipment.SumPlacesQuantity);
            // An edit inside a goods line reaches the summary window as a change of the totals.
            CollectionAssert.Contains(changed, "SumNetWeight");
            // SumInvoicedCost is announced too, although no cost was set, so a goods edit raises
            // the totals as a group.
            CollectionAssert.Contains(changed, "SumInvoicedCost");
            Assert.IsTrue(mdp.isNeedSave());
        }

        // Where GetPathMDP looks (under Mono the program folder comes without its closing slash).
        private static readonly string TemplateDir = Core.FileUtils.GetPath() + "Templates";

        [ClassInitialize]
        public static void WriteTemplate(TestContext context)
        {
            // The TIRGoods, Code and Net names are the ones the specification file in
            // SpecificationReplacesTheGoodsOfOneShipment uses.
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
            // A new ShipmentInfo also starts with one good, which is why Goods[0] can be set right
            // away.
            mdp.ShipmentInfo.Add(new ShipmentInfo(mdp) { TotalPlacesQuantity = 4 });
            mdp.ShipmentInfo[1].Goods[0].NetWeight = 7.25m;
            mdp.ShipmentInfo[1].Goods.Add(new MDPGoods(mdp) { TNVEDCode = "0101210000" });
            string file = Path.GetTempFileName();
            try
            {
                // Currency.Code goes through a nested object path. The return value of
                // CreateDocument is not checked here.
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
                // Read-back goods belong to the loaded carnet, not to the one that wrote the file.
                Assert.AreSame(loaded, loaded.ShipmentInfo[1].Goods[1].MainObject);

                // Any other XML is refused before the carnet changes.
                File.WriteAllText(file, "<Root/>");
                Assert.ThrowsException<Exception>(() => loaded.ImportElCopy(file));
                // The refused import leaves the two shipments in place.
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
            // "kept" marks the second shipment so the test can prove the import touches no other
            // shipment.
            mdp.ShipmentInfo[1].Goods[0].TNVEDCode = "kept";
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "<Spec><List><TIRGoods><Code>8703210000</Code><Net>1.5</Net></TIRGoods><TIRGoods><Code>0101210000</Code></TIRGoods></List></Spec>");
                // The shipment's old good is replaced by the file's two goods. The second good has
                // no Net, so the net total is 1.5.
                mdp.ImportVED(file, mdp.ShipmentInfo[0]);
                Assert.AreEqual(2, mdp.ShipmentInfo[0].Goods.Count);
                Assert.AreEqual(1.5m, mdp.ShipmentInfo[0].SumNetWeight);
                Assert.AreEqual("0101210000", mdp.ShipmentInfo[0].Goods[1].TNVEDCode);
                Assert.AreEqual("kept", mdp.ShipmentInfo[1].Goods[0].TNVEDCode);

                // A file without goods leaves the shipment as it was.
                File.WriteAllText(file, "<Spec/>");
                // With no goods in the file, ImportVED throws before changing the shipment.
                Assert.ThrowsException<Exception>(() => mdp.ImportVED(file, mdp.ShipmentInfo[0]));
                Assert.AreEqual(2, mdp.ShipmentInfo[0].Goods.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void MDPListShowsTheCarnetAndItsRoute()
        {
            // ListRow inserts one mdp row under a new ID, builds the MDP list and deletes the row
            // again. It ends the test as inconclusive under Mono or without a database.
            DocData row = ManagerTests.ListRow("MDP", "MDP.MDPInfo", "mdp",
                "insert [mdp]([ID],[NumID],[TIRID],[TIRSeries],[CarrierName],[DispatchCountryName],[DestinationCountryName],[TotalPackages]) values(@id,'15','12345678','XZ',N'ТОО Перевозчик',N'КИТАЙ',N'КАЗАХСТАН',7)");
            // TrimEnd allows trailing spaces in the NumID shown by the list.
            Assert.AreEqual("15", row.NumID.TrimEnd());
            // TIRID, TIRSeries, CarrierName and TotalPackages fill Reserve1 to Reserve4, and the
            // dispatch and destination countries fill forwarder and consignee.
            Assert.AreEqual("12345678|XZ|ТОО Перевозчик|7", string.Join("|", row.Reserve1, row.Reserve2, row.Reserve3, row.Reserve4));
            Assert.AreEqual("КИТАЙ → КАЗАХСТАН", row.forwarder + " → " + row.consignee);
        }
    }
}
