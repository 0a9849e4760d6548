/*
 * Round-trips GTD declarations through .xd3 files and electronic-document XML, and compares the
 * XML output with XMLComparer. The empty-document test writes the same blank GTD as an electronic
 * document twice: once directly and once after an .xd3 save and reload. Any field the .xd3 format
 * loses or alters therefore shows up as a difference. The helpers delete a target before writing
 * it and assert that it exists afterwards, so a stale file from an earlier run cannot pass.
 */
using BrokerDataClasses;
using BrokerDataClasses.ElDoc;
using DocumentsTest.ElCopy;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Collections.Generic;
using System.IO;
using UnitTests;
using Core;
using Sector.Core;

namespace DocumentsTest
{
    [TestClass]
    public class LoadSaveGTD : BaseDbTest
    {
        [TestMethod]
        public void GTDElDocTestEmpty()
        {
            string fFileToLoad = Path.Combine(fDocPath, "GTDEmptyFileToEL1.xml");
            string fEldoc = Path.Combine(fDocPath, "GTDEldoc1.xml");
            string fEldocSave = fEldoc + ".saved";

            GTD gtd = new GTD(null, null);
            SaveGTDFile(gtd, fFileToLoad);
            // This electronic document, built before any save and load, is the reference for the
            // comparison below.
            SaveEldoc(gtd, fEldoc);

            GTD gtdLoaded = new GTD(null, null);
            LoadGTD(gtdLoaded, fFileToLoad);
            // The intermediate .xd3 file is removed once it has been loaded.
            TestUtils.DeleteFile(fFileToLoad);

            SaveEldoc(gtdLoaded, fEldocSave);
            XMLComparer xmlComparer = new XMLComparer(fEldoc, fEldocSave);
            xmlComparer.CompareXMLFull();
        }

        private static void SaveEldoc(GTD target, string eldocSaveFilename)
        {
            List<SaveObject> doList = new List<SaveObject>() { target };
            string xmlTemplate = BaseTest.fAppPath + @"Templates\dttesadout.xml";
            ElDocSave wrap = new ElDocSave();
            wrap.XMLTemplate = xmlTemplate;
            TestUtils.DeleteFile(eldocSaveFilename);
            // CreateDocument must return true and the file must exist. Deleting the file just
            // before ensures the existence check refers to this call's output.
            Assert.IsTrue(wrap.CreateDocument(doList, eldocSaveFilename, false, 0, false, false, false));
            Assert.IsTrue(File.Exists(eldocSaveFilename),
                string.Format("File not saved! file '{0}' NOT FOUND!", Path.GetFullPath(eldocSaveFilename)));
        }

        /// <summary>
        /// Loads a file, saves it beside the original with a ".saved" suffix, then compares the two
        /// with CompareXMLWithFind(true).
        /// </summary>
        private void LoadSaveGTDTestFile(GTD target, string aFilename)
        {
            Assert.IsTrue(File.Exists(aFilename),
                string.Format("Can't run test! file '{0}' NOT FOUND!", Path.GetFullPath(aFilename)));
            LoadGTD(target, aFilename);

            string fConfigSaved = aFilename + ".saved";
            TestUtils.DeleteFile(fConfigSaved);
            SaveGTDFile(target, fConfigSaved);

            Assert.IsTrue(File.Exists(fConfigSaved),
                string.Format("File not saved! file '{0}' NOT FOUND!", Path.GetFullPath(fConfigSaved)));

            XMLComparer xmlComparer = new XMLComparer(aFilename, fConfigSaved);
            xmlComparer.CompareXMLWithFind(true);
        }

        private void LoadGTD(GTD target, string fileName)
        {
            // Checking for the file first gives a failure that names the full path.
            Assert.IsTrue(File.Exists(fileName),
                string.Format("Can't LoadGTD! file '{0}' NOT FOUND!", Path.GetFullPath(fileName)));
            target.LoadFromFile(fileName);
        }

        private void SaveGTD(GTD target, string fileName, FileType fileType)
        {
            target.SaveToFile(fileName, fileType);
        }

        private void SaveGTDFile(GTD target, string saveToFilename)
        {
            // Deleting first means that a save which writes nothing leaves no old file behind to
            // be compared.
            TestUtils.DeleteFile(saveToFilename);

            // for .xd3 saving only
            const FileType fileType = FileType.XD3;
            SaveGTD(target, saveToFilename, fileType);
        }
    }
}
