using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using BrokerDataClasses;
using BrokerDataClasses.ElDoc;
using BrokerDataClasses.Service;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;

namespace Tests
{
    /// <summary>
    /// Электронная копия ДТ (вид файла, загрузка по шаблону), номер ДТ изменения, перевод в
    /// резолюцию 2, списки товаров обратно в товары.
    /// </summary>
    [TestClass]
    public class BrokerH5Tests
    {
        private const string Template =
            "<ESADout_CU xmlns=\"urn:test\"><DocumentNumber Property=\"NumID\" minOccurs=\"0\"/>" +
            "<ESADout_CUGoods Property=\"Goodys\"><GoodsTNVEDCode Property=\".g33\"/><NetWeightQuantity Property=\".g38\"/>" +
            "<ESADout_CUPresentedDocument Property=\".g44.List\" minOccurs=\"0\"><PrDocumentModeCode Property=\".DocumentCode\"/>" +
            "<PrDocumentNumber Property=\".DocumentNum\"/></ESADout_CUPresentedDocument></ESADout_CUGoods></ESADout_CU>";

        private static string TempFile(string name, string text)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
            File.WriteAllText(path, text);
            return path;
        }

        [TestMethod]
        public void ImportElCopy_ReadsBackTheCopyWrittenByTheSameTemplate()
        {
            string template = AppData.Properties.TransitionPeriodProperty.GetPathDT().Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(template));
            File.WriteAllText(template, Template);
            var source = new GTD { NumID = "DT-7" };
            source.Goodys.Clear();
            source.Goodys.Add(new GTDGoody(source) { g33 = "8703231981", g38 = 12.5m });
            source.Goodys.Add(new GTDGoody(source) { g33 = "8471300000", g38 = 3m });
            source.Goodys[1].g44.List.Add(new G44_Data(source.Goodys[1]) { DocumentCode = "03011", DocumentNum = "K-1" });
            XmlDocument copy = new ElDocSave { XMLTemplate = template }.CreateDocument(new List<SaveObject> { source }, false);

            var gtd = new GTD(null, null) { IsDataLoading = true };
            gtd.LoadDefaultsGTD();
            ImportElCopyResult result = GTDService.ImportElCopy(copy, gtd, DtResolution.V1);

            Assert.AreEqual(0, result.Errors.Count, string.Join("; ", result.Errors.Select(e => e.Details)));
            Assert.AreEqual("DT-7", gtd.NumID);
            CollectionAssert.AreEqual(new[] { "8703231981", "8471300000" }, gtd.Goodys.Select(g => g.g33).ToArray());
            Assert.AreEqual(12.5m, gtd.Goodys[0].g38);
            Assert.AreEqual("K-1", gtd.Goodys[1].g44.List.Single().DocumentNum);
            Assert.AreSame(gtd, gtd.Goodys[1].MainObject);
            Assert.IsFalse(gtd.isThisImportFromGTM);
        }

        [TestMethod]
        public void IsDTElCopy_TellsCopyWrappedCopyCollectionAndOtherFiles()
        {
            const string copy = "<ESADout_CU xmlns=\"urn:x\"><A/></ESADout_CU>";
            Assert.AreEqual(1, GTDService.IsDTElCopy(TempFile(".xml", copy)));
            Assert.AreEqual(2, GTDService.IsDTElCopy(TempFile(".xml", "<Envelope><Body>" + copy + "</Body></Envelope>")));
            Assert.AreEqual(3, GTDService.IsDTElCopy(TempFile(".dat", "<Set>" + copy + copy + "</Set>")));
            Assert.AreEqual(-1, GTDService.IsDTElCopy(TempFile(".xml", "<Root><Other/></Root>")));
            Assert.AreEqual(-1, GTDService.IsDTElCopy(TempFile(".xml", "not xml")));
        }

        [TestMethod]
        public void GetNumIDChangeDT_AddsOrIncrementsTheChangeNumber()
        {
            Assert.AreEqual("123/1", GTDService.GetNumIDChangeDT("123"));
            Assert.AreEqual("123/3", GTDService.GetNumIDChangeDT("123/2"));
            Assert.AreEqual("/1", GTDService.GetNumIDChangeDT(null));
        }

        [TestMethod]
        public void TransformDataResolution2_SplitsTrailersAndClearsIdentityCard()
        {
            var gtd = new GTD { Resolution = 1 };
            gtd.Goodys.Clear();
            gtd.g2.IdentityCard = new IdentityCard { IdentityCardType = "ID1", IdentityCardName = "DOC" };
            gtd.g18.List.Add(new TransportMeans { TransportIdentifier = "T1", ActiveTransportIdentifier = "P1", fTransportKindCode = "308" });
            gtd.g18.List.Add(new TransportMeans { TransportIdentifier = "T1", ActiveTransportIdentifier = "P2" });

            GTDService.TransformDataResolution2(gtd);

            Assert.AreEqual(2, gtd.Resolution);
            Assert.AreEqual(string.Empty, gtd.g2.IdentityCard.IdentityCardType);
            CollectionAssert.AreEqual(new[] { "T1|||True", "T1|P1|308|False", "P2|||True" },
                gtd.g18.List.Select(m => m.TransportIdentifier + "|" + m.ActiveTransportIdentifier + "|" + m.TransportKindCode + "|" + m.TransportSign).ToArray());
        }

        [TestMethod]
        public void CreateDobavLists_PutsListGoodsInPlaceOfTheirTotal()
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            var first = new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = "1" };
            var total = new GTDGoody(gtd) { ID = Guid.NewGuid(), IsTotalGoody = true };
            var last = new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = "4" };
            gtd.Goodys.AddRange(new[] { first, total, last });
            gtd.ListGoodys.Add(new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = "2", IsListGoodys = true, TotalGoodyID = total.ID });
            gtd.ListGoodys.Add(new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = "3", IsListGoodys = true, TotalGoodyID = total.ID });
            gtd.IsListGoodys = true;

            gtd.CreateDobavLists(false);

            CollectionAssert.AreEqual(new[] { "1", "2", "3", "4" }, gtd.Goodys.Select(g => g.g33).ToArray());
            Assert.AreEqual(0, gtd.ListGoodys.Count);
            Assert.IsFalse(gtd.IsListGoodys || gtd.Goodys.Any(g => g.IsListGoodys || g.TotalGoodyID != Guid.Empty));
        }

        [TestMethod]
        public void SetDocFeatureActions_SetTheFeatureOfDocumentsThatHaveNone()
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            var goody = new GTDGoody(gtd);
            gtd.Goodys.Add(goody);
            var plain = new G44_Data(goody) { DocumentCode = "03011" };
            var marked = new G44_Data(goody) { DocumentCode = "04021", PriznacDocNum = 2 };
            goody.g44.List.AddRange(new[] { plain, marked, new G44_Data(goody) });

            var actions = new BrokerDataClasses.R2.Utility.AutoFillDocFeatureService(gtd, null).GetSetDocFeatureActions(1);
            actions.ForEach(a => a());

            Assert.AreEqual(1, actions.Count);
            Assert.AreEqual(1, plain.PriznacDocNum);
            Assert.AreEqual(2, marked.PriznacDocNum);
        }
    }
}
