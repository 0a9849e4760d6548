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
    }
}
