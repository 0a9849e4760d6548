using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BrokerDataClasses.ElDoc;
using Sector.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    // Inside the namespace: a referenced MDP assembly's namespace MDP would hide the type at file level.
    using BrokerDataClasses.MDP;

    /// <summary>
    /// 018_MDP: its own files are WPF windows (and a list that needs SQL Server), so what runs here
    /// is the carnet document they rest on: the .xd3 file that "save to file", "open from file"
    /// and autosave recovery use, and the shipment totals the summary window shows.
    /// </summary>
    [TestClass]
    public class MDPTests
    {

        [TestMethod]
        public void ElectronicCopyFollowsTheTemplate()
        {
            MDP mdp = new MDP();
            mdp.TIRID = "12345678";
            mdp.ShipmentInfo[0].Goods[0].TNVEDCode = "8703210000";
            mdp.ShipmentInfo[0].Goods.Add(new MDPGoods(mdp) { TNVEDCode = "8703220000" });
            string template = Path.GetTempFileName();
            string copy = Path.GetTempFileName();
            try
            {
                File.WriteAllText(template, "<CUTIR_Carnet Object=\"MDP\"><TIRID Property=\"TIRID\"/><Comment minOccurs=\"0\" Property=\"Comment\"/>" +
                    "<Shipment Property=\"ShipmentInfo\"><Goods Property=\".Goods\"><Code Property=\".TNVEDCode\"/></Goods></Shipment><Seal Property=\"SealNumber\"/></CUTIR_Carnet>");
                ElDocSave saver = new ElDocSave();
                saver.XMLTemplate = template;
                Assert.IsFalse(saver.CreateDocument(new List<SaveObject> { mdp }, copy));

                XElement root = XDocument.Load(copy).Root;
                Assert.AreEqual("12345678", root.Element("TIRID").Value);
                Assert.IsNull(root.Element("Comment"));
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
                File.WriteAllText(file, "<Root DocumentType=\"1\" Date=\"01.01.2024\" Version=\"1\" FileType=\"2\"><NumID>7</NumID></Root>");
                MDP mdp = new MDP();
                Exception error = Assert.ThrowsException<Exception>(() => mdp.LoadFromFile(file));
                StringAssert.Contains(error.Message, "МДП");
                Assert.IsNull(mdp.NumID);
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
            shipment.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            shipment.Goods[0].NetWeight = 10;
            shipment.Goods[0].GrossWeight = 12;
            shipment.Goods.Add(new MDPGoods(mdp) { NetWeight = 5, GrossWeight = 6, PlacesQuantity = 2 });

            Assert.AreEqual(15m, shipment.SumNetWeight);
            Assert.AreEqual(18m, shipment.SumGrossWeight);
            Assert.AreEqual(2m, shipment.SumPlacesQuantity);
            // An edit inside a goods line reaches the summary window as a change of the totals.
            CollectionAssert.Contains(changed, "SumNetWeight");
            CollectionAssert.Contains(changed, "SumInvoicedCost");
            Assert.IsTrue(mdp.isNeedSave());
        }
    }
}
