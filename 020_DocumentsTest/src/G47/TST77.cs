/*
 * Loads a declaration from the TST-77 folder and an edited copy of it, sets the EUR rate and
 * EuroSbor on the first to 209.33, and compares the two declarations with Compare47GTDWoDate.
 */
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses;
using UnitTests;

namespace DocumentsTest.G47
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-77", @"TestDocuments\TST-77")]
    public class TST77 : BaseDbTest
    {
        [TestMethod, Ignore]
        public void TST77_ChangeCurrencyRate()
        {
            var path = Path.Combine(fDocPath, @"TST-77", @"ДТ-4.xd3");
            var newPath = Path.Combine(fDocPath, @"TST-77", @"ДТ-4 изм.xd3");

            // Both files come from the DeploymentItem copy of TST-77 and must exist before
            // loading.
            Assert.IsTrue(File.Exists(path));
            Assert.IsTrue(File.Exists(newPath));

            var gtd = new GTD();
            gtd.LoadFromFile(path);

            var gtdNew = new GTD();
            gtdNew.LoadFromFile(newPath);

            gtd.CurrencyList.SetRate("EUR", 209.33m);
            gtd.CurrencyList.EuroSbor = 209.33m;

            GTDComparer.Compare47GTDWoDate(gtdNew, gtd);
        }
    }
}
