/*
 * Round-trips three deployed declaration files through the database. Each file is loaded from disk
 * and given an ID if it has none, then saved with SaveAs. It is then reloaded into a fresh GTD by
 * that ID and compared with the file copy.
 */
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.IO;
using UnitTests;

namespace DocumentsTest.LoadSave
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-79", @"TestDocuments\TST-79")]
    public class TST79 : BaseDbTest
    {
        [TestMethod]
        public void TST79_SaveLoadGTD1()
        {
            CheckLoadSaveGTD(Path.Combine(fDocPath, "TST-79", "S153370000703.xd3"));
        }

        [TestMethod]
        public void TST79_SaveLoadGTD2()
        {
            CheckLoadSaveGTD(Path.Combine(fDocPath, "TST-79", "S153370000740.xd3"));
        }

        [TestMethod]
        public void TST79_SaveLoadGTD4()
        {
            CheckLoadSaveGTD(Path.Combine(fDocPath, "TST-79", "S154460000303.xd3"));
        }

        private static void CheckLoadSaveGTD(string filename)
        {
            AssertHelper.IsFileExist(filename);

            GTD loadFromFile = new GTD();
            loadFromFile.LoadFromFile(filename);

            // A file without an ID gets a fresh one here, because the reload below finds the saved
            // record only through its ID.
            if (loadFromFile.ID.Equals(Guid.Empty))
                loadFromFile.ID = Guid.NewGuid();

            loadFromFile.SaveAs();
            Guid gtdID = loadFromFile.ID;

            GTD loadFromDB = new GTD { ID = gtdID };
            loadFromDB.Load();

            GTDComparer.CompareGTD(loadFromFile, loadFromDB, true);
        }
    }
}
