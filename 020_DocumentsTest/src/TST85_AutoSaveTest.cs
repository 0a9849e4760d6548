/*
 * Exercises saving of declaration documents and the autosave helpers. Four tests load a deployed
 * file and write either the GTD or an object from FileService (KDTKTS, DTS, KTS) to a zipped temp
 * file, which must exceed 150 bytes. In these tests the stopwatch wraps only the save call. The
 * remaining tests force an AutoSaver run on a declaration stored in the database and check how
 * AutoSaveItem reports and deletes an autosave file.
 */
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnitTests;

namespace DocumentsTest
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-85", @"TestDocuments\TST-85")]
    public class TST85_AutoSaveTest : BaseDbTest
    {
        /// <summary>
        /// Loads the file, builds the XML properties and saves, in that order. It returns the ID
        /// that Save leaves on the GTD, so callers can reload the record from the database.
        /// </summary>
        private static Guid TransferGTDFromFileToDB(string file)
        {
            GTD gtd = new GTD();
            gtd.LoadFromFile(file);
            gtd.BuildXmlProperties();
            gtd.Save();
            return gtd.ID;
        }

        [TestMethod]
        public void TST85_SaveGTD_PerformanceTest()
        {
            string file = Path.Combine(fDocPath, "TST-85", "3.xd3");
            AssertHelper.IsFileExist(file);

            GTD sourceGTD = new GTD();
            sourceGTD.LoadFromFile(file);

            // Output goes to a GUID-named file under fAppPath, so repeated runs do not reuse a
            // file name.
            string targetFile = Path.Combine(fAppPath, Guid.NewGuid().ToString() + ".tmp");
            Stopwatch timer = new Stopwatch();
            timer.Start();
            sourceGTD.SaveToFile(targetFile, FileType.ZIP);
            timer.Stop();

            FileInfo fileInfo = new FileInfo(targetFile);
            // The size check is the only assertion on the output; a file of 150 bytes or less
            // fails it.
            Assert.IsTrue(fileInfo.Length > 150L);
        }
        [TestMethod]
        public void TST85_SaveKDTKTS_PerformanceTest()
        {
            string fullFileName = Path.Combine(fDocPath, "TST-85", "HasKDT.xd3");
            AssertHelper.IsFileExist(fullFileName);

            Broker.Services.FileService fileService = new Broker.Services.FileService();
            fileService.LoadFile(fullFileName);

            BrokerDataClasses.KDTKTS.KDTKTS kdtkts = fileService.GetKDTKTS();
            Assert.IsNotNull(kdtkts);

            string targetFile = Path.Combine(fAppPath, Guid.NewGuid().ToString() + ".tmp");
            Stopwatch timer = new Stopwatch();
            timer.Start();
            kdtkts.SaveToFile(targetFile, FileType.ZIP);
            timer.Stop();

            FileInfo fileInfo = new FileInfo(targetFile);
            Assert.IsTrue(fileInfo.Length > 150L);
        }
        [TestMethod]
        public void TST85_SaveDTS_PerformanceTest()
        {
            string fullFileName = Path.Combine(fDocPath, "TST-85", "HasDTS.xd3");
            AssertHelper.IsFileExist(fullFileName);

            Broker.Services.FileService fileService = new Broker.Services.FileService();
            fileService.LoadFile(fullFileName);

            BrokerDataClasses.DTS.DTS dts = fileService.GetDTS1();
            Assert.IsNotNull(dts);

            string targetFile = Path.Combine(fAppPath, Guid.NewGuid().ToString() + ".tmp");
            Stopwatch timer = new Stopwatch();
            timer.Start();
            dts.SaveToFile(targetFile, FileType.ZIP);
            timer.Stop();

            FileInfo fileInfo = new FileInfo(targetFile);
            Assert.IsTrue(fileInfo.Length > 150L);
        }
        [TestMethod]
        public void TST85_SaveKTS_PerformanceTest()
        {
            string fullFileName = Path.Combine(fDocPath, "TST-85", "HasKTS.xd3");
            AssertHelper.IsFileExist(fullFileName);

            Broker.Services.FileService fileService = new Broker.Services.FileService();
            fileService.LoadFile(fullFileName);

            CurrencyList currencyList = new CurrencyList();
            currencyList.List.Add(new CurrencyInfo() { Base = 1, Code = "USD", Rate = 10 });
            BrokerDataClasses.KTS.KTS2 kts = fileService.GetKTS(currencyList);
            Assert.IsNotNull(kts);

            string targetFile = Path.Combine(fAppPath, Guid.NewGuid().ToString() + ".tmp");
            Stopwatch timer = new Stopwatch();
            timer.Start();
            kts.SaveToFile(targetFile, FileType.ZIP);
            timer.Stop();

            FileInfo fileInfo = new FileInfo(targetFile);
            Assert.IsTrue(fileInfo.Length > 150L);
        }

        [TestMethod]
        public void TST85_AutoSaver_ForceRun()
        {
            string fileName = Path.Combine(fDocPath, "TST-85", "1.xd3");
            AssertHelper.IsFileExist(fileName);

            // The GTD is stored in the database first and reloaded by ID, so the autosaver works
            // on a declaration loaded from the database rather than from the file.
            Guid gtdID = TransferGTDFromFileToDB(fileName);

            GTD sourceGTD = new GTD { ID = gtdID };
            sourceGTD.Load();

            // GetTempFileName already creates an empty file, so the existence check below passes
            // regardless. Loading the file and comparing g2 is what shows the saver wrote a
            // declaration.
            var autosaveFile = Path.GetTempFileName();

            AutoSaver saver = new AutoSaver(autosaveFile);
            saver.Start(sourceGTD);
            saver.ForceRun();

            // Polls once a second until the saver leaves the Caching state; the file is read only
            // after that state changes.
            while (saver.State == AutoSaverState.Caching)
            {
                Thread.Sleep(1000);
            }

            AssertHelper.IsFileExist(autosaveFile);

            GTD loadedGTD = new GTD();
            loadedGTD.LoadFromFile(autosaveFile);

            Assert.AreEqual<string>(sourceGTD.g2.StringValue, loadedGTD.g2.StringValue);
        }

        [TestMethod]
        public void TST85_AutoSaveManager_IsGTDAutoSaveExist()
        {
            string tempFile = Path.GetTempFileName();
            // GetTempFileName creates the file with zero length, so AutoSaveExist reports true for
            // an empty file and false once the file is deleted.
            AutoSaveItem autoSave = new AutoSaveItem(tempFile);
            Assert.IsTrue(autoSave.AutoSaveExist());

            File.Delete(tempFile);
            Assert.IsFalse(autoSave.AutoSaveExist());
        }

        [TestMethod]
        public void TST85_AutoSaveManager_DeleteAutoSave()
        {
            string tempFile = Path.GetTempFileName();
            AutoSaveItem autoSave = new AutoSaveItem(tempFile);
            // The file that AutoSaveDelete removes here exists, having just been created by
            // GetTempFileName.
            autoSave.AutoSaveDelete();

            Assert.IsFalse(autoSave.AutoSaveExist());
        }
    }
}
