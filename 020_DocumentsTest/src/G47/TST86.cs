/*
 * Loads an input declaration and the expected output, changes the payment code of the third g47
 * line of the first goods to "ЗН", and checks that the g47 items match the output file.
 */
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses;
using Broker;
using Broker.Services;
using UnitTests;

namespace DocumentsTest.G47
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-86", @"TestDocuments\TST-86")]
    public class TST86 : BaseDbTest
    {
        [TestMethod, Ignore]
        public void TST86_ChangeNDSSP()
        {
            var path = Path.Combine(fDocPath, @"TST-86", @"in.xd3");
            var newPath = Path.Combine(fDocPath, @"TST-86", @"out.xd3");

            Assert.IsTrue(File.Exists(path));
            Assert.IsTrue(File.Exists(newPath));

            var gtd = new GTD();
            gtd.LoadFromFile(path);

            var gtdNew = new GTD();
            gtdNew.LoadFromFile(newPath);

            // List[2] is the third line, so the first goods needs at least three g47 lines.
            gtd.Goodys[0].g47.List[2].PaymentCode = "ЗН";


            GTDComparer.CompareG47Items(gtdNew, gtd);
        }
    }
}
