using System;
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
            var saved = DocumentCreationWorkflow.AskResolution;
            try
            {
                DocumentCreationWorkflow.AskResolution = () => DtResolution.V1;
                var created = DocumentCreationWorkflow.CreateDeclaration();
                Assert.AreEqual(DocumentCreationStatus.Success, created.Status);
                Assert.AreEqual(1, created.IntResolution);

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
                Assert.IsFalse(BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out string reason));
                Assert.IsNotNull(reason);

                AppData.ActiveKey = new KeyInfo { StopDate = DateTime.Today.AddDays(-1) };
                Assert.IsFalse(BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out _));

                AppData.ActiveKey = new KeyInfo { StopDate = DateTime.Today.AddDays(10) };
                Assert.IsTrue(BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out _));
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
            for (int i = 0; i < 3; i++)
                gtd.Goodys.Add(new GTDGoody { ID = Guid.NewGuid(), g33 = "000000000" + i });
            var subpoints = new System.Collections.Generic.Dictionary<Guid, string>
            {
                { gtd.Goodys[0].ID, "б" }, { gtd.Goodys[1].ID, "" }, { gtd.Goodys[2].ID, "а" }
            };

            var blocks = NotificationResolution130.BuildBlocks(gtd, subpoints);

            Assert.AreEqual(2, blocks.Count);
            Assert.AreEqual("а", blocks[0].Subpoint);
            Assert.AreEqual(3, blocks[0].Goods[0].Num);
            Assert.AreEqual("0000000000", blocks[1].Goods[0].Code);
        }
    }
}
