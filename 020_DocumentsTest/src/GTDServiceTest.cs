/*
 * Loads a sample declaration from the deployed LoadSave folder and clones it with
 * GTDService.GetClone. It checks that every goods item in both the source and the clone has a
 * MainObject, then compares the two with GTDComparer.
 */
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System.IO;
using UnitTests;

namespace DocumentsTest
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\LoadSave", @"TestDocuments\LoadSave")]
    public class GTDServiceTest : BaseDbTest
    {
        [TestMethod]
        public void GTDService_CloneTest()
        {
            string filename = Path.Combine(BaseTest.fDocPath, "LoadSave", "1.xd3");
            Assert.IsTrue(File.Exists(filename), "File not found:" + filename);

            GTD sourceGTD = new GTD();
            sourceGTD.LoadFromFile(filename);

            GTD clone = BrokerDataClasses.Service.GTDService.GetClone(sourceGTD, false);

            // Checking the source as well as the clone tells apart a file that loads without
            // MainObject from a clone that loses it.
            for (int i = 0; i < sourceGTD.GoodyCount; i++)
            {
                Assert.IsNotNull(sourceGTD.Goodys[i].MainObject);
            }

            for (int j = 0; j < clone.GoodyCount; j++)
            {
                Assert.IsNotNull(clone.Goodys[j].MainObject);
            }

            GTDComparer.CompareGTD(sourceGTD, clone, true);
        }
    }
}
