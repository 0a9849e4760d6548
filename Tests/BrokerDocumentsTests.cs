/*
 * Round-trip and behaviour tests for the broker's documents. Each test builds a document model in
 * memory and sets the fields its pages bind. It then either writes the model with SaveToFile to a
 * uniquely named temp file and reads it back with LoadFromFile, or serialises it to an XML
 * fragment read through LoadFromXmlNode, LoadXmlProperties or Desialize. The checks cover the
 * values read back and the MainObject owner links of boxes and goods. Several tests then write a
 * root of another DocumentType over the file and expect LoadFromFile to throw. Temp files and
 * static hooks set by a test are removed in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.Statement;
using BrokerDataClasses.Transit;
using Sector.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Broker;
using Broker.Common;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using ExpresDoc = BrokerDataClasses.ExpresDT.ExpresDT;

namespace Tests
{
    /// <summary>
    /// Broker's other documents (DTS, statement, statement before release, express DT, MDP carnet,
    /// transit declaration, the corrections KDT/KTS and KTS, PGC): their pages are WPF, so what runs
    /// here is the document model the pages bind, saved and read back.
    /// </summary>
    [TestClass]
    public class BrokerDocumentsTests
    {
        [TestMethod]
        public void TransitGoodsBoxesSurviveTheFile()
        {
            // The cast selects the TD constructor that takes a SaveObject owner; the declaration
            // has none.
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
            // GetNextMdpNumPart is expected to give 2 here.
            goody.MDP_PartNumber = td.GetNextMdpNumPart();
            Assert.AreEqual(2, goody.MDP_PartNumber);
            td.Goodys.Add(new TDGoody { MainObject = td, GoodyNum = 2 });
            // A declaration whose MdpPartCount is already 2 is expected to refuse a further part.
            Assert.IsFalse(new TD((SaveObject)null) { MdpPartCount = 2 }.IsAllowAddMdpNumPart());
            // Deleting goods item 2 (the goods panel) drops it from the guarantee and renumbers the rest.
            td.g52_r2.Documents.Add(new TransitGuaranteeDoc { GoodsNumbers = { "1", "2", "3" } });
            // Worked: removing "2" from 1, 2, 3 drops it and renumbers 3 to 2, which gives "1, 2".
            td.g52_r2.DeleteGoodsNumber("2");
            Assert.AreEqual("1, 2", td.g52_r2.Documents[0].GoodsNumbersStr);

            // A GUID file name keeps test runs from sharing a file.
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
                // The value written through RestrictionSign_lorlavio is expected back through
                // RestrictionSign_sum.
                Assert.AreEqual("ЛР;ЗП", g.RestrictionSign_sum);
                Assert.AreEqual("02015", g.g44.List[0].DocumentCode);
                // The box-44 editor reaches the declaration through the box's owner.
                Assert.AreSame(loaded, g.g44.GetParentObject<TD>());
                // The part number chosen before saving comes back, and MdpNumParts lists parts 1
                // and 2.
                Assert.AreEqual(2, g.MDP_PartNumber);
                CollectionAssert.AreEqual(new[] { 1, 2 }, loaded.MdpNumParts);
                // The second goods item was added with no part number and reads back as part 1.
                Assert.AreEqual(1, loaded.Goodys[1].MDP_PartNumber);
                // Box 3: the main sheet holds the first item, each added sheet three more.
                Assert.AreEqual(2, loaded.DocumentCount);
                // Worked: two goods fill the main sheet, which holds one item, and one added
                // sheet, giving 2. Three more make five; the four after the first need two added
                // sheets, giving 3.
                for (int i = 0; i < 3; i++)
                    loaded.Goodys.Add(new TDGoody());
                Assert.AreEqual(3, loaded.DocumentCount);

                // A file of another document kind is refused.
                File.WriteAllText(file, "<Root DocumentType=\"3\"></Root>");
                Assert.ThrowsException<Exception>(() => new TD((SaveObject)null).LoadFromFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void MdpCarnetBoxesAndGoodsSurviveTheFile()
        {
            BrokerDataClasses.MDP.MDP mdp = new BrokerDataClasses.MDP.MDP();
            mdp.Carrier.OrganizationName = "ТрансАзия";
            mdp.Carrier.TIRHolderID = "KAZ/123/45";
            mdp.Carrier.ITN = new ITN();
            // The ITN's back link to the carrier is set by hand.
            mdp.Carrier.ITN.ParentObject = mdp.Carrier;
            mdp.Driver.SurName = "Ахметов";
            mdp.Driver.IdentityCard.IdentityCardCode = 21;
            mdp.Transport.List.Add(new BrokerDataClasses.MDP.TransportItem(mdp) { TransportIdentifier = "123ABC02" });
            mdp.PBBorderCustoms.Code = "55201";
            mdp.ShipmentInfo[0].Consignee.OrganizationName = "Получатель";
            mdp.ShipmentInfo[0].IdentityMark.Add(new BrokerDataClasses.MDP.IdentityMarkInfo(mdp) { IdentityNumber = "P-77" });
            BrokerDataClasses.MDP.MDPGoods goods = mdp.ShipmentInfo[0].Goods[0];
            goods.TNVEDCode = "8703210000";
            goods.PackingInfo.List.Add(new BrokerDataClasses.MDP.PackingInfoTypeItem(mdp) { PackingCode = "PK", PackingQuantity = 4 });
            goods.PrecedingDocuments.List.Add(new BrokerDataClasses.MDP.PrecedingDocumentItem(mdp) { PrecedingDocumentNumber = "10702020/010126/0000001" });
            // This preceding-document row is left blank so that RemoveBlankRows has something to
            // drop.
            goods.PrecedingDocuments.List.Add(new BrokerDataClasses.MDP.PrecedingDocumentItem(mdp));
            // A second goods item gives DocumentItemForAll another item to copy to.
            mdp.ShipmentInfo[0].Goods.Add(new BrokerDataClasses.MDP.MDPGoods(mdp));
            // The goods page's "for all goods": the document goes to every other goods item.
            goods.PresenredDocuments.List.Add(new BrokerDataClasses.ExpresDT.PresentedDocumentsItem(mdp) { PrDocumentNumber = "CMR-5" });
            // Both rows belong to the first goods item. The asserts read their copies at index 0
            // of the second item's lists.
            mdp.DocumentItemForAll(goods.PrecedingDocuments.List[0], 0, 0);
            mdp.DocumentItemForAll(goods.PresenredDocuments.List[0], 0, 0);
            Assert.AreEqual("10702020/010126/0000001", mdp.ShipmentInfo[0].Goods[1].PrecedingDocuments.List[0].PrecedingDocumentNumber);
            Assert.AreEqual("CMR-5", mdp.ShipmentInfo[0].Goods[1].PresenredDocuments.List[0].PrDocumentNumber);
            // Blank rows go; filled ones stay.
            mdp.ShipmentInfo[0].RemoveBlankRows();
            Assert.AreEqual(1, goods.PrecedingDocuments.List.Count);

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xd3");
            try
            {
                mdp.SaveToFile(file);
                BrokerDataClasses.MDP.MDP loaded = new BrokerDataClasses.MDP.MDP();
                bool rebound = false;
                // The handler records whether LoadFromFile raised ResetBindingMDP.
                loaded.ResetBindingMDP += (s, e) => rebound = true;
                loaded.LoadFromFile(file);
                Assert.IsTrue(rebound);
                Assert.AreEqual("ТрансАзия", loaded.Carrier.OrganizationName);
                Assert.AreEqual("KAZ/123/45", loaded.Carrier.TIRHolderID);
                Assert.AreEqual("Ахметов", loaded.Driver.SurName);
                Assert.AreEqual(21, loaded.Driver.IdentityCard.IdentityCardCode);
                Assert.AreEqual("123ABC02", loaded.Transport.List[0].TransportIdentifier);
                Assert.AreEqual("55201", loaded.PBBorderCustoms.Code);
                Assert.AreEqual("Получатель", loaded.ShipmentInfo[0].Consignee.OrganizationName);
                Assert.AreEqual("P-77", loaded.ShipmentInfo[0].IdentityMark[0].IdentityNumber);
                BrokerDataClasses.MDP.MDPGoods g = loaded.ShipmentInfo[0].Goods[0];
                Assert.AreEqual("8703210000", g.TNVEDCode);
                Assert.AreEqual(4m, g.PackingInfo.List[0].PackingQuantity);
                // The blank row removed before saving stays gone, leaving one row.
                Assert.AreEqual(1, g.PrecedingDocuments.List.Count);
                // The goods item added second reads back numbered 2.
                Assert.AreEqual(2, loaded.ShipmentInfo[0].Goods[1].GoodyNum);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void DtsBoxesAndGoodsSurviveItsXml()
        {
            BrokerDataClasses.DTS.DTS1 dts = new BrokerDataClasses.DTS.DTS1();
            dts.Marks.Num = "17";
            dts.G1.OrganizationName = "Декларант";
            dts.G1.BIN = "123456789012";
            dts.G7a = true;
            dts.G7v_str = "скидка за объём";
            dts.g11CurrencyCode = "USD";
            dts.g11CurrencyRate = 470.5m;
            dts.G4.List.Add(new G44_Data(dts.G4) { DocumentCode = "04021", DocumentNum = "INV-1" });
            dts.Goodys.Add(new BrokerDataClasses.GoodyCost(dts) { TNVED = "8471300000" });
            dts.AdditionalData.List.Add(new BrokerDataClasses.DTS.AdditionalDataItem(dts) { GoodyNum = 2, CVDAdditionalInformationKindCode = "9" });
            dts.AdditionalData.List.Add(new BrokerDataClasses.DTS.AdditionalDataItem(dts) { GoodyNum = 1, AdditionalInformation = "расчёт" });
            // The additional-data editor closes its table sorted by goods number.
            dts.AdditionalData.SortList();
            // After sorting, the item numbered 1, which was added second, comes first.
            Assert.AreEqual(1, dts.AdditionalData.List[0].GoodyNum);

            System.Text.StringBuilder text = new System.Text.StringBuilder();
            // DoSerialize appends the boxes as an XML fragment. It is wrapped in a DTS element so
            // that XmlDocument gets a single root to pass to LoadFromXmlNode.
            dts.DoSerialize(text);
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.LoadXml("<DTS>" + text + "</DTS>");
            BrokerDataClasses.DTS.DTS1 loaded = new BrokerDataClasses.DTS.DTS1();
            loaded.LoadFromXmlNode(xml.DocumentElement);
            Assert.AreEqual("17", loaded.Marks.Num);
            Assert.AreEqual("Декларант", loaded.G1.OrganizationName);
            // The BIN set through G1.BIN is expected back through BINCommon.
            Assert.AreEqual("123456789012", loaded.G1.BINCommon);
            Assert.IsTrue(loaded.G7a);
            Assert.AreEqual("скидка за объём", loaded.G7v_str);
            Assert.AreEqual(470.5m, loaded.g11CurrencyRate);
            Assert.AreEqual("INV-1", loaded.G4.List[0].DocumentNum);
            // Box 4 read back is owned by the loaded DTS itself.
            Assert.AreSame(loaded, loaded.G4.MainObject);
            Assert.AreEqual("8471300000", loaded.Goodys[0].TNVED);
            Assert.AreEqual("расчёт", loaded.AdditionalData.List[0].AdditionalInformation);
        }

        [TestMethod]
        public void StatementBoxesAndGoodsSurviveTheFile()
        {
            StatementDoc doc = new StatementDoc { Number1 = "55301", Number2 = "0000123", G1 = "ДГД по г. Алматы", G6_inoutInx = 1, G9 = 1500m, DocumentType = 2 };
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
                // GetNumID joins Number1, the date as ddMMyy and Number2 with slashes.
                Assert.AreEqual("55301/040526/0000123", loaded.GetNumID());
                Assert.AreEqual("ДГД по г. Алматы", loaded.G1);
                Assert.AreEqual(1, loaded.G6_inoutInx);
                Assert.AreEqual(1500m, loaded.G9);
                Assert.AreEqual(2, loaded.DocumentType);
                Assert.AreEqual(doc.Date, loaded.Date);
                Assert.AreEqual("841370", loaded.G8[0].Tnved);
                Assert.AreEqual(310.5m, loaded.G8[0].Cost);
                // Loaded goods are owned by the loaded statement.
                Assert.AreSame(loaded, loaded.G8[0].MainObject);
                Assert.AreEqual("INV-7", loaded.G7DocList[0].DocNumber);

                // A root with DocumentType 0 is not accepted as a statement, so LoadFromFile must
                // throw.
                File.WriteAllText(file, "<Root DocumentType=\"0\"><StatementDoc /></Root>");
                Assert.ThrowsException<Exception>(() => new StatementDoc().LoadFromFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void DeclarationReadFromItsXmlHasItsGoodsLinked()
        {
            var gtd = new GTD();
            // A new GTD already holds one goods item, which the test edits directly.
            gtd.Goodys[0].g33 = "8471300000";

            var loaded = new GTD();
            // BuildXmlProperties gives the XML that LoadXmlProperties reads. The one goods item
            // comes back once, so Single holds.
            loaded.LoadXmlProperties(gtd.BuildXmlProperties());

            GTDGoody goody = loaded.Goodys.Single();
            Assert.AreEqual("8471300000", goody.g33);
            // On load, the owner links must be rebuilt: goods to the declaration, boxes 44 and 47
            // to the goods item, and the cost table to the declaration.
            Assert.AreSame(loaded, goody.MainObject);
            Assert.AreSame(goody, goody.g44.MainObject);
            Assert.AreSame(goody, goody.g47.MainObject);
            Assert.AreSame(loaded, loaded.TableCosts.MainObject);
            Assert.IsTrue(goody.IsLoaded);
        }

        [TestMethod]
        public void StatementG9SumsGoodsInTengeByTheRates()
        {
            StatementDoc doc = new StatementDoc { AutocalcG9 = true, CurrencyCode = "USD" };
            doc.G8.Add(new StatementGoody(doc) { Cost = 10m, CurrencyCode = "USD" });
            doc.G8.Add(new StatementGoody(doc) { Cost = 2.5m, CurrencyCode = "EUR" });
            doc.G8.Add(new StatementGoody(doc) { Cost = 100m, CurrencyCode = "KZT" });
            doc.G8.Add(new StatementGoody(doc) { Cost = 7m, CurrencyCode = "CNY" });
            // The codes come in goods order, one per currency used.
            CollectionAssert.AreEqual(new[] { "USD", "EUR", "KZT", "CNY" }, doc.CreateCurrenyCodesList());
            // A rate is given per Quantity units: 4701.23 for 10 USD.
            doc.CurrencyList.List.Add(new CurrencyInfo { Code = "USD", Rate = 4701.23m, Quantity = 10 });
            doc.CurrencyList.List.Add(new CurrencyInfo { Code = "EUR", Rate = 510m, Quantity = 1 });

            // Worked: 10 USD × 4701.23 ÷ 10 = 4701.23, plus 2.5 EUR × 510 ÷ 1 = 1275, plus 100
            // KZT, gives 6076.23.
            doc.CalcG9();
            // CNY has no rate and is left out; KZT counts at face value.
            Assert.AreEqual(4701.23m + 1275m + 100m, doc.G9);

            doc.AutocalcG9 = false;
            doc.G9 = 1m;
            // With AutocalcG9 off, CalcG9 leaves the G9 entered by hand unchanged.
            doc.CalcG9();
            Assert.AreEqual(1m, doc.G9);
        }

        [TestMethod]
        public void ExpresDTShipmentsSurviveTheFile()
        {
            ExpresDoc doc = new ExpresDoc { NumID = "17", ObshNaklabnaya = "AWB-1", TotalPageNumber = 2 };
            doc.LoadDefaults();
            // Defaults alone do not count as changes needing a save; the edits that follow do.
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
                // The handler records whether loading raised ResetBindingExpresDT.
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
                // Goods of a loaded shipment are owned by the document, not by the shipment.
                Assert.AreSame(loaded, loaded.ShipmentInfo[0].Goods[0].MainObject);

                // A root with DocumentType 9 must make LoadFromFile throw.
                File.WriteAllText(file, "<Root DocumentType=\"9\" />");
                Assert.ThrowsException<Exception>(() => new ExpresDoc().LoadFromFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static GTD DeclarationOfThreeGoodsWithDuty()
        {
            GTD gtd = new GTD();
            // The goods item a new GTD starts with is cleared, so only the three built here
            // remain.
            gtd.Goodys.Clear();
            foreach (decimal invoice in new[] { 100m, 250m, 40m })
            {
                // Worked: g45 is twice the invoice, and the box-47 payment is a tenth of it. So
                // 100 gives 200 and 10, 250 gives 500 and 25, and 40 gives 80 and 4.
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
            // After Assign, the declaration's values are expected in the "before correction"
            // fields: g42_prev, G45Prev and the box-47 PreviousList.
            kdtkts.Assign(DeclarationOfThreeGoodsWithDuty());
            KDTKTSGoody second = (KDTKTSGoody)kdtkts.Goodys[1];
            Assert.AreEqual(250m, second.g42_prev);
            Assert.AreEqual(500m, second.G45Prev);
            Assert.AreEqual(25m, ((G47KDTKTS)second.g47).PreviousList.Single().PaymentAmount);

            // DetailGoody is expected to append a fourth goods item at the end, detailing the
            // second.
            kdtkts.DetailGoody(second);

            KDTKTSGoody detail = (KDTKTSGoody)kdtkts.Goodys.Last();
            Assert.AreEqual(4, kdtkts.Goodys.Count);
            // The detail gets its own ID and keeps the current value of 250. Its before-correction
            // values are empty, and only the detail is marked for printing.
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
            kts.Assign(DeclarationOfThreeGoodsWithDuty());
            kts.Goodys[1].G43.CodePlase = "1";
            kts.Goodys[1].G43.CodeR = "2";

            // Index 1 is the goods item whose box 43 was filled. The copy is expected to reach
            // every goods item, and ClearG43 to empty them all.
            kts.CopyG43(1);
            Assert.IsTrue(kts.Goodys.All(g => g.G43.CodePlase == "1" && g.G43.CodeR == "2"));
            kts.ClearG43();
            Assert.IsTrue(kts.Goodys.All(g => g.G43.CodePlase == null && g.G43.CodeR == null));
        }

        internal static GTD DeclarationWithTwoGoods()
        {
            var gtd = new GTD();
            // The starting goods item is cleared here too, leaving exactly two.
            gtd.Goodys.Clear();
            for (int i = 1; i <= 2; i++)
            {
                // Worked: i = 1 gives g33 "8400000001" and g35 10; i = 2 gives "8400000002" and
                // 20. Both goods share the invoice row and have their own contract number, C-1 or
                // C-2.
                var goody = new GTDGoody(gtd) { GoodyNum = i, g33 = "840000000" + i, g35 = 10 * i };
                goody.g44.List.Add(new G44_Data { DocumentCode = "04021", DocumentNum = "INV-1", DocumentDate = new DateTime(2025, 1, 2) });
                goody.g44.List.Add(new G44_Data { DocumentCode = "01011", DocumentNum = "C-" + i, DocumentDate = new DateTime(2024, 5, 6) });
                gtd.Goodys.Add(goody);
            }
            return gtd;
        }

        /// <summary>
        /// A transit declaration from the DT: a launcher holding a filled one makes the user choose (2);
        /// adding to it keeps its goods and numbers the DT's after them.
        /// </summary>
        [TestMethod]
        public void TransitFromDTAsksWhenOneIsOpenAndAddsTheGoods()
        {
            // The open transit declaration already holds one goods item, numbered 1.
            var td = new TD();
            td.Goodys.Add(new TDGoody(td) { GoodyNum = 1 });
            // The launcher answers OpenTransit by reporting success and handing over td.
            Action<OpenTransitEventArgs> launcher = e =>
            {
                e.Status = OpenStatus.Success;
                e.Transit = td;
            };
            // OpenTransit is static, so the handler is removed in finally.
            DocumentDispatcher.OpenTransit += launcher;
            try
            {
                GTD gtd = DeclarationWithTwoGoods();
                // With a filled transit declaration open, the plain call returns 2 and adds
                // nothing.
                Assert.AreEqual(2, DocumentDispatcher.CreateTransitFromDT(gtd));
                Assert.AreEqual(1, td.Goodys.Count);

                // With these arguments the call returns 1 and appends the DT's two goods after
                // td's one, numbered 2 and 3. The third carries the second DT item's g33 and g35.
                Assert.AreEqual(1, DocumentDispatcher.CreateTransitFromDT(gtd, false, 10));
                Assert.AreEqual(3, td.Goodys.Count);
                Assert.AreEqual(3, td.Goodys[2].GoodyNum);
                Assert.AreEqual("8400000002", td.Goodys[2].g33_1);
                Assert.AreEqual(20m, td.Goodys[2].g35);
            }
            finally
            {
                DocumentDispatcher.OpenTransit -= launcher;
            }
        }

        /// <summary>
        /// The statement before release, the document of StatementDTWindow (the module window
        /// 025_Manager opens): the .xd3 file its "save to file" / "open from file" and the launcher's
        /// hand-over of a file use.
        /// </summary>
        [TestMethod]
        public void StatementFileKeepsItsPartsAndRefusesOtherDocuments()
        {
            var statement = new BrokerDataClasses.StatementDT.StatementDT { Num = "12", Proc = "ИМ", Comment = "первое" };
            statement.Goodys.Add(new BrokerDataClasses.StatementDT.StatementDTGoody());
            // GetTempFileName creates an empty file with a unique name, which the statement is
            // then saved into.
            string file = Path.GetTempFileName();
            try
            {
                statement.SaveToFile(file);
                var loaded = new BrokerDataClasses.StatementDT.StatementDT();
                loaded.LoadFromFile(file);
                // HeaderName is expected to be built from Num.
                Assert.AreEqual("Заявление № 12", loaded.HeaderName);
                Assert.AreEqual("ИМ", loaded.Proc);
                Assert.AreEqual("первое", loaded.Comment);
                Assert.AreEqual(1, loaded.Goodys.Count);
                Assert.AreSame(loaded, loaded.DeclInfo.MainObject);
                // A statement read from a file is expected to still report isNeedSave as true.
                Assert.IsTrue(loaded.isNeedSave());

                File.WriteAllText(file, "<Root DocumentType=\"1\" Date=\"01.01.2024\" Version=\"1\" FileType=\"2\"><Num>7</Num></Root>");
                var other = new BrokerDataClasses.StatementDT.StatementDT();
                Assert.ThrowsException<Exception>(() => other.LoadFromFile(file));
                // The refusal comes before any field is read, so Num stays null.
                Assert.IsNull(other.Num);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void ReopenedDeclarationKeepsBoxes29And30AndPrintsItsBoxTexts()
        {
            var gtd = new GTD();
            gtd.g2.StringValue = "MILANO CALZATURE SRL, IT, MILANO, VIA TORINO 12";
            gtd.g8.StringValue = "ТОО АЛМАТЫ ОБУВЬ, KZ, АЛМАТЫ";
            gtd.g18.List.Add(new BrokerDataClasses.TransportMeans { TransportIdentifier = "A123BC", TransportMeansNationalityCode = "KZ" });
            gtd.g18.List.Add(new BrokerDataClasses.TransportMeans { TransportIdentifier = "77XY12", TransportMeansNationalityCode = "RU" });
            gtd.g29.List.Add(new TOItem(gtd) { CodeTO = "55201", NameTO = "ДОСТЫК" });
            gtd.g30_2.List.Add(new G30Item(gtd) { PrDocumentName = "СВХ", PrDocumentNumber = "0001" });
            // The texts of boxes 18 and 29 and of the goods' GoodsSTZ are rebuilt directly, so
            // their StringValue is current before saving.
            gtd.g18.ReCalcStringValue();
            gtd.g29.ReCalcStringValue();
            gtd.Goodys[0].g31.GoodsSTZ.ReCalcStringValue();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xd3");
            try
            {
                gtd.SaveToFile(file);
                var loaded = new GTD();
                loaded.LoadFromFile(file);
                Assert.AreEqual("55201", loaded.g29.List.Single().CodeTO);
                Assert.AreEqual("0001", loaded.g30_2.List.Single().PrDocumentNumber);
                // Header yields the header boxes by key, and Text turns each value into its
                // printed string.
                var header = DocumentPrint.Header(loaded).ToDictionary(v => v.Key, v => DocumentPrint.Text(v.Value));
                Assert.AreEqual(gtd.g2.StringValue, header["g2"]);
                Assert.AreEqual(gtd.g8.StringValue, header["g8"]);
                // Each vehicle prints as identifier and nationality; vehicles are joined by ", ".
                Assert.AreEqual("A123BC KZ, 77XY12 RU", header["g18"]);
                // CountryCode is expected to be the first vehicle's nationality.
                Assert.AreEqual("KZ", loaded.g18.CountryCode);
                Assert.AreEqual("55201 ДОСТЫК", header["g29"]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void ReopenedDeclarationKeepsBox19Box20PlaceAndPrintFlags()
        {
            // The names GTDMain binds: g19, g20.Name, g20.PlacePer, PrintG25, PrintG26.
            var gtd = new GTD { g19 = "1", PrintG25 = true, PrintG26 = true };
            gtd.g20.Code = "FCA";
            gtd.g20.Name = "АЛМАТЫ";
            gtd.g20.PlacePer = "2";
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xd3");
            try
            {
                gtd.SaveToFile(file);
                var loaded = new GTD();
                loaded.LoadFromFile(file);
                Assert.AreEqual("1", loaded.g19);
                Assert.AreEqual("АЛМАТЫ", loaded.g20.Name);
                Assert.AreEqual("2", loaded.g20.PlacePer);
                // Both print flags come back set.
                Assert.IsTrue(loaded.PrintG25);
                Assert.IsTrue(loaded.PrintG26);
                // Box B's page binds its auto-calculation check box through the box's owner.
                Assert.AreSame(loaded, loaded.gB.MainObject);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void Pgc_WithItsDeclaration_IsSavedAndReadBack()
        {
            var dt = new GTD();
            dt.g18.List.Add(new BrokerDataClasses.TransportMeans { TransportIdentifier = "A1" });
            // The PGC carries its declaration in DT, so the declaration is written and read with
            // it.
            var pgc = new PGC { DT = dt };
            pgc.g18.List.Add(new BrokerDataClasses.Transit.TransportMeans { TransportIdentifier = "T1" });
            var doc = new System.Xml.XmlDocument();
            // The fragment is wrapped in Root so that LoadXml gets a single root.
            doc.LoadXml("<Root>" + pgc.BuildXmlProperties() + "</Root>");
            var loaded = new PGC();
            loaded.LoadFromXmlNode(doc.DocumentElement);
            // The nested declaration's box 18 and the PGC's own transit box 18 use different
            // TransportMeans types, and each is expected back separately.
            Assert.AreEqual("A1", loaded.DT.g18.List[0].TransportIdentifier);
            Assert.AreEqual("T1", loaded.g18.List[0].TransportIdentifier);
        }

        [TestMethod]
        public void SavedDeclarationGivesItsGoodsBox44ToTheBox40Copy()
        {
            // The box 44 from box 40 window (Broker's Copy_toG44_fromDT_byG40_win) reads the earlier declaration
            // from its XmlProperties column, finds the goods item by number and reads it back with Desialize.
            GTD earlier = new GTD();
            GTDGoody goody = new GTDGoody(earlier) { GoodyNum = 2 };
            goody.g44.List.Add(new G44_Data(goody) { DocumentCode = "03011", DocumentNum = "Договор 7" });
            earlier.Goodys.Add(goody);

            // Goodys holds one Item element per goods item.
            XElement goodys = XDocument.Parse("<Root>" + earlier.BuildXmlProperties() + "</Root>").Root.Element("Goodys");
            // The XPath picks the Item whose GoodyNum child equals '2'.
            XElement found = goodys.XPathSelectElement("./Item[ GoodyNum= '2' ]");
            Assert.IsNotNull(found);
            XmlDocument item = new XmlDocument();
            // The element is reloaded into an XmlDocument because Desialize takes an XmlNodeList.
            item.LoadXml(found.ToString());
            // The goods item is read with no owner.
            GTDGoody copy = new GTDGoody(null);
            copy.Desialize(item.DocumentElement.ChildNodes);
            Assert.AreEqual("03011", copy.g44.List[0].DocumentCode);
            Assert.AreEqual("Договор 7", copy.g44.List[0].DocumentNum);
        }

        [TestMethod]
        public void KdtKtsAndPgcReadFromTheirXml_HaveTheirGoodsLinked()
        {
            var kdt = new BrokerDataClasses.KDT.KDT();
            kdt.Assign(new GTD());
            var kts = new BrokerDataClasses.KTS.KTS2();
            kts.Assign(new GTD());
            // The KTS is given its own cost table to serialise with it.
            kts.TableCosts = new TableCosts();
            var pgc = new BrokerDataClasses.PaymentGuaranteeCalculation.PGC();
            pgc.Assign(new GTD());
            var kdtText = new StringWriter();
            // KDT and PGC write with DoSerialize2 to a TextWriter; KTS writes with DoSerialize to
            // a StringBuilder.
            kdt.DoSerialize2(kdtText);
            var ktsText = new System.Text.StringBuilder();
            kts.DoSerialize(ktsText);
            var pgcText = new StringWriter();
            pgc.DoSerialize2(pgcText);

            var loadedKdt = new BrokerDataClasses.KDT.KDT();
            loadedKdt.LoadFromXmlNode(XmlNode(kdtText.ToString()));
            var loadedKts = new BrokerDataClasses.KTS.KTS2();
            loadedKts.LoadFromXmlNode(XmlNode(ktsText.ToString()));
            var loadedPgc = new BrokerDataClasses.PaymentGuaranteeCalculation.PGC();
            loadedPgc.LoadFromXmlNode(XmlNode(pgcText.ToString()));

            // Each pair is a loaded document and its single goods item, seen as a GTDGoody. The
            // document's type name labels any failing assert.
            foreach (var (document, goody) in new (SaveObject, GTDGoody)[] { (loadedKdt, loadedKdt.Goodys.Single()), (loadedKts, loadedKts.Goodys.Single()), (loadedPgc, loadedPgc.Goodys.Single()) })
            {
                // Each box-47 editor takes the box's owner's owner as its document.
                Assert.AreSame(document, goody.g47.MainObject.MainObject, document.GetType().Name);
                // Goods read from XML are expected to be marked as loaded.
                Assert.IsTrue(goody.IsLoaded, document.GetType().Name);
            }
            // The KTS pages open their box-47 editor on the KTS goods' own box 47.
            Assert.AreSame(loadedKts, ((BrokerDataClasses.KTS.KTSGoody2)loadedKts.Goodys.Single()).G47.MainObject.MainObject);

            // The cost tables read with them belong to them; the KTS table's rates button opens its declaration's rates.
            Assert.AreSame(loadedKts, loadedKts.TableCosts.MainObject);
            // The PGC's cost table read with it is owned by the PGC.
            Assert.AreSame(loadedPgc, loadedPgc.TableCosts.MainObject);
            var dt = new GTD();
            // DT is assigned only after loading, before the rates button is used.
            loadedKts.DT = dt; // as Broker's SetReferenceKTS after the load
            CurrencyList opened = null;
            // The static delegate is replaced to capture the list that would be opened, and reset
            // in finally.
            UIService.OpenCurrencyListDelegate = list => opened = list;
            try
            {
                loadedKts.TableCosts.OpenCurrencyList();
                // The KTS cost table is expected to open its declaration's currency list.
                Assert.AreSame(dt.CurrencyList, opened);
            }
            finally
            {
                UIService.OpenCurrencyListDelegate = null;
            }
        }

        private static System.Xml.XmlNode XmlNode(string innerXml)
        {
            // Wraps the fragment in Root so that LoadXml gets one root and LoadFromXmlNode
            // receives the wrapper.
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml("<Root>" + innerXml + "</Root>");
            return xml.DocumentElement;
        }
    }
}
