/*
 * Tests the logic behind main-window commands: creating a declaration, licence checks, report and
 * notification lists, .xd3 save and open, KDT merging, moving goods into and out of lists, change
 * numbers and the move to resolution 2. Tests that replace static state
 * (DocumentCreationWorkflow.AskResolution, AppData.ActiveKey) save it first and restore it in
 * finally, so a failed assertion does not leak the change into later tests. AddGoody builds a
 * fully filled goods item that several of these tests share.
 */
using System;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Reports;
using BrokerDataClasses.Service;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using STS.Info;

namespace Tests
{
    [TestClass]
    public class BrokerMainWindowTests
    {
        /// <summary>
        /// A new declaration gets the resolution the creation dialog answers; closing the dialog cancels the creation.
        /// </summary>
        [TestMethod]
        public void CreateDeclarationAsksTheResolution()
        {
            // AskResolution is a static hook that stands for the dialog; the old value is kept so
            // finally can put it back.
            var saved = DocumentCreationWorkflow.AskResolution;
            try
            {
                DocumentCreationWorkflow.AskResolution = () => DtResolution.V1;
                var created = DocumentCreationWorkflow.CreateDeclaration();
                Assert.AreEqual(DocumentCreationStatus.Success, created.Status);
                // Answering V1 gives IntResolution 1.
                Assert.AreEqual(1, created.IntResolution);

                // A null answer is how a closed dialog looks, and it cancels the creation.
                DocumentCreationWorkflow.AskResolution = () => null;
                Assert.AreEqual(DocumentCreationStatus.Cancelled, DocumentCreationWorkflow.CreateDeclaration().Status);
            }
            finally
            {
                DocumentCreationWorkflow.AskResolution = saved;
            }
        }

        /// <summary>
        /// Functions stay blocked without a key and after the licence has stopped; a caller's condition blocks too.
        /// </summary>
        [TestMethod]
        public void LicenceBlocksFunctions()
        {
            var saved = AppData.ActiveKey;
            try
            {
                AppData.ActiveKey = null;
                // With no key the call is refused and a reason text is filled in.
                Assert.IsFalse(BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out string reason));
                Assert.IsNotNull(reason);

                // A stop date of yesterday means the licence has already ended.
                AppData.ActiveKey = new KeyInfo { StopDate = DateTime.Today.AddDays(-1) };
                Assert.IsFalse(BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out _));

                AppData.ActiveKey = new KeyInfo { StopDate = DateTime.Today.AddDays(10) };
                Assert.IsTrue(BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out _));
                // A valid key passes, but a caller's condition that returns true blocks the
                // function anyway.
                Assert.IsFalse(BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out _, new LambdaCondition(() => true)));
            }
            finally
            {
                AppData.ActiveKey = saved;
            }
        }

        /// <summary>
        /// The report's selection list shows each value by its caption, in the enum's order.
        /// </summary>
        [TestMethod]
        public void ReportSelectionShowsCaptions()
        {
            // items[0] shows its caption through ToString; the third item's value has the same
            // number as DocStatusEnum.InRegistry.
            var items = EnumHelper.GetEnumValuesWithDisplayNames(typeof(ReportDTSelectionEnum));
            Assert.AreEqual("Все ДТ", items[0].ToString());
            Assert.AreEqual((int)DocStatusEnum.InRegistry, (int)items[2].Value);
        }

        /// <summary>
        /// The notification to resolution 130 groups the chosen goods by subpoint, in letter order, each goods item
        /// numbered by its place in the declaration; goods without a subpoint stay out.
        /// </summary>
        [TestMethod]
        public void Notification130GroupsGoodsBySubpoint()
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            // The codes are 0000000000, 0000000001 and 0000000002, so each goods item can be
            // recognised by its code.
            for (int i = 0; i < 3; i++)
                gtd.Goodys.Add(new GTDGoody { ID = Guid.NewGuid(), g33 = "000000000" + i });
            // Goods 1 gets subpoint "б", goods 2 none, goods 3 "а".
            var subpoints = new System.Collections.Generic.Dictionary<Guid, string>
            {
                { gtd.Goodys[0].ID, "б" }, { gtd.Goodys[1].ID, "" }, { gtd.Goodys[2].ID, "а" }
            };

            var blocks = NotificationResolution130.BuildBlocks(gtd, subpoints);

            // Goods 2 has no subpoint and stays out, leaving two blocks. Block "а" comes first in
            // letter order and holds goods 3 as number 3, its place in the declaration. Block "б"
            // holds goods 1 with code 0000000000.
            Assert.AreEqual(2, blocks.Count);
            Assert.AreEqual("а", blocks[0].Subpoint);
            Assert.AreEqual(3, blocks[0].Goods[0].Num);
            Assert.AreEqual("0000000000", blocks[1].Goods[0].Code);
        }

        private static GTDGoody AddGoody(GTD gtd, string g33, decimal netto, decimal invoice)
        {
            // Gross weight is one above net. For netto 10 and invoice 100 this gives g35 11, g38
            // 10, g42 and g45 100, and one payment of 10.
            GTDGoody goody = new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = g33, g35 = netto + 1, g38 = netto, g45 = invoice };
            goody.g34.Code = "CN";
            goody.g42.Count = invoice;
            goody.g47.List.Add(new G47Item(goody.g47) { PaymentCode = "2010", PaymentAmount = invoice / 10 });
            gtd.Goodys.Add(goody);
            return goody;
        }

        /// <summary>
        /// A declaration with two goods and a box-B line, written to an .xd3 file and opened again, is the same declaration.
        /// </summary>
        [TestMethod]
        public void DeclarationSavedAsXd3OpensEqual()
        {
            var gtd = new GTD { ID = Guid.NewGuid(), NumID = "DT-1", Resolution = 2 };
            gtd.Goodys.Clear();
            AddGoody(gtd, "8471300000", 10, 100);
            AddGoody(gtd, "6403990000", 4, 40);
            gtd.gB.List.Add(new GBItem(gtd.gB) { PaymentCode = "1010", PaymentAmount = 5 });
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xd3");
            try
            {
                // The save returns a task; Wait makes sure the file is complete before it is
                // opened.
                gtd.SaveToFileFromXmlProperties(file).Wait();
                var opened = new GTD();
                opened.LoadFromFile(file);

                // Comparing the two BuildXmlProperties strings checks that every saved property
                // comes back, including the ID.
                Assert.AreEqual(gtd.BuildXmlProperties(), opened.BuildXmlProperties());
                Assert.AreEqual(2, opened.GoodyCount);
                // Opened goods are attached to the opened declaration and keep their numbers.
                Assert.AreSame(opened, opened.Goodys[1].MainObject);
                Assert.AreEqual(2, opened.Goodys[1].GoodyNum);
                Assert.AreEqual("1010", opened.gB.List.Single().PaymentCode);
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        /// <summary>
        /// A KDT made from a declaration carries its goods; merged into a copy of the declaration it gives the
        /// corrected goods and payments, and the declaration itself stays as it was.
        /// </summary>
        [TestMethod]
        public void KdtFromDeclarationMergesIntoCopy()
        {
            var gtd = new GTD { ID = Guid.NewGuid() };
            gtd.Goodys.Clear();
            AddGoody(gtd, "8471300000", 10, 100);
            AddGoody(gtd, "6403990000", 4, 40);
            var kdt = new BrokerDataClasses.KDT.KDT();
            // Assign copies the declaration's goods into the KDT; only goods 2 is then changed.
            kdt.Assign(gtd);
            kdt.Goodys[1].g42.Count = 55;
            var g47 = new BrokerDataClasses.KDT.G47Kdt(kdt.Goodys[1]);
            g47.List.Add(new G47Item { PaymentCode = "5010", PaymentAmount = 7 });
            // The KDT's payments for goods 2 are replaced by a G47Kdt holding a single payment,
            // code 5010.
            kdt.Goodys[1].g47 = g47;

            // GetClone gives a copy with a new ID, so the merge below leaves gtd untouched; the
            // assertion that goods 2 in gtd still costs 40 checks this.
            GTD merged = GTDService.GetClone(gtd, false);
            GTDService.MergeWithKDT(merged, kdt);

            Assert.AreNotEqual(gtd.ID, merged.ID);
            Assert.AreEqual("6403990000", merged.Goodys[1].g33);
            Assert.AreEqual(55m, merged.Goodys[1].g42.Count);
            Assert.AreEqual("5010", merged.Goodys[1].g47.List.Single().PaymentCode);
            // After the merge, the payment box has the declaration's G47 type again, not the KDT's
            // own type.
            Assert.AreEqual(typeof(G47), merged.Goodys[1].g47.GetType());
            Assert.AreEqual(40m, gtd.Goodys[1].g42.Count);
            // The merged declaration must serialize without throwing.
            merged.BuildXmlProperties();

            var loaded = new BrokerDataClasses.KDT.KDT();
            loaded.LoadFromXmlDocument(ToXml(kdt.BuildXmlProperties()));
            Assert.IsInstanceOfType(loaded.Goodys[1], typeof(BrokerDataClasses.KDT.KDTGoody));
            Assert.AreEqual(55m, loaded.Goodys[1].g42.Count);
            var loadedG47 = (BrokerDataClasses.KDT.G47Kdt)loaded.Goodys[1].g47;
            Assert.AreEqual("5010", loadedG47.List.Single().PaymentCode);
            // After loading, ResultList holds the very same item instance as List.
            Assert.AreSame(loadedG47.List[0], loadedG47.ResultList.Single());
        }

        private static System.Xml.XmlDocument ToXml(string innerXml)
        {
            var doc = new System.Xml.XmlDocument();
            // Wrapping the fragment in Root gives it the single root element that LoadXml
            // requires.
            doc.LoadXml("<Root>" + innerXml + "</Root>");
            return doc;
        }
        /// <summary>
        /// The declaration's list moves (bListInDT/bListOutDT) through the document calls of their handlers: a goods item
        /// put in its total's list sums into the total, and taken out of it leaves the total at zero.
        /// </summary>
        [TestMethod]
        public void ListMovesSumIntoTheTotal()
        {
            var gtd = new GTD { ID = Guid.NewGuid() };
            gtd.Goodys.Clear();
            // The total starts at zero weight and cost, so whatever it holds later comes only from
            // its list goods.
            GTDGoody total = AddGoody(gtd, "8471300000", 0, 0);
            total.IsTotalGoody = true;
            GTDGoody goody = AddGoody(gtd, "8471300000", 10, 100);

            // bListInTD_ItemClick
            goody.IsListGoodys = true;
            goody.TotalGoodyID = total.ID;
            // The goody is moved from Goodys into ListGoodys under the total. CalcSumListGoodys
            // then gives the total 10 net weight and 100 invoice cost.
            gtd.ListGoodys.Add(goody);
            gtd.Goodys.Remove(goody);
            gtd.CalcSumListGoodys(total.ID);
            Assert.AreEqual(1, gtd.Goodys.Count);
            Assert.AreEqual(10m, total.g38);
            Assert.AreEqual(100m, total.g42.Count);

            // bListOutTD_ItemClick
            gtd.Goodys.Add(gtd.ListGoodys[0]);
            // The total's ID is saved before the goody's link is cleared, because
            // CalcSumListGoodys needs it to find the total. With no list goods left, the total's
            // net weight drops to 0.
            Guid saveTotalGoodyID = gtd.ListGoodys[0].TotalGoodyID;
            gtd.ListGoodys[0].IsListGoodys = false;
            gtd.ListGoodys[0].TotalGoodyID = Guid.Empty;
            gtd.ListGoodys.RemoveAt(0);
            gtd.CalcSumListGoodys(saveTotalGoodyID);
            Assert.AreEqual(2, gtd.Goodys.Count);
            Assert.AreEqual(0, gtd.ListGoodys.Count);
            Assert.AreEqual(0m, total.g38);
        }

        [TestMethod]
        public void GetNumIDChangeDT_AddsOrIncrementsTheChangeNumber()
        {
            // A number without a change suffix gets /1, an existing /2 becomes /3, and null gives
            // a bare /1.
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
            // The two transport entries become three, in this order: T1 on its own with
            // TransportSign True; T1 with P1 and kind 308 with sign False; P2 on its own with sign
            // True.
            CollectionAssert.AreEqual(new[] { "T1|||True", "T1|P1|308|False", "P2|||True" },
                gtd.g18.List.Select(m => m.TransportIdentifier + "|" + m.ActiveTransportIdentifier + "|" + m.TransportKindCode + "|" + m.TransportSign).ToArray());
        }
    }
}
