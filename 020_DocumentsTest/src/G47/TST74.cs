/*
 * Loads two stored declarations from the TST-74 folder and sets USD and EUR rates and the euro fee
 * on the first one. It then compares the G47 payments of the second declaration with the changed
 * first through GTDComparer.Compare47GTD. The Ignore attribute keeps the test out of normal runs.
 */
using System.IO;
using System.Xml.XPath;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;
using BrokerDataClasses;
using Manifests;
using Core;
using Sector.Core;

namespace DocumentsTest.G47
{
    [TestClass]
    /// <summary>
    /// Тестовый модуль ИУ 24627. 
    /// </summary>
    [DeploymentItem(@"TestDocuments\TST-74", @"TestDocuments\TST-74")]
    public class TST74 : BaseDbTest
    {
        [TestMethod]
        [Ignore]
        public void TST74_ChangeCurrencyRate()
        {
            var fn1ПP = Path.Combine(UnitTests.BaseTest.fDocPath, "TST-74", "ДТ-1.xd3");
            var fn1Uvt = Path.Combine(UnitTests.BaseTest.fDocPath, "TST-74", "ДТ-1 изм.xd3");

            Assert.IsTrue(File.Exists(fn1ПP)); Assert.IsTrue(File.Exists(fn1Uvt));
            var gtdE = new GTD(null, null);
            gtdE.LoadFromFile(fn1ПP);
            var gtdF = new GTD(null, null);
            gtdF.LoadFromFile(fn1Uvt);

            // The rates are changed only on the first document, so the comparison sets the changed
            // copy against the stored document it is expected to match.
            gtdE.CurrencyList.SetRate("USD", 186m);
            gtdE.CurrencyList.SetRate("EUR", 210m);
            gtdE.CurrencyList.EuroSbor = 210m;

            GTDComparer.Compare47GTD(gtdF, gtdE);
        }
    }
}
