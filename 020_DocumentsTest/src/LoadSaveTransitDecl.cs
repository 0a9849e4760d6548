/*
 * Helpers for round-tripping a TD from the Transit namespace in the same way as the GTD tests. One
 * path loads a file, saves it in .xd3 format beside it with a ".saved" suffix, and compares the
 * two XML files. Another writes the declaration as an electronic document from the tdtesadout.xml
 * template. Each helper deletes its output first and asserts afterwards that the file exists.
 */
using BrokerDataClasses;
using BrokerDataClasses.ElDoc;
using BrokerDataClasses.Transit;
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
    public class LoadSaveTransitDecl : BaseDbTest
    {
        private void LoadSaveTDTestFile(BrokerDataClasses.Transit.TD target, string aFilename)
        {
            Assert.IsTrue(File.Exists(aFilename),
                string.Format("Can't run test! file '{0}' NOT FOUND!", Path.GetFullPath(aFilename)));
            LoadTD(target, aFilename);

            string fConfigSaved = aFilename + ".saved";
            TestUtils.DeleteFile(fConfigSaved);
            SaveTDFile(target, fConfigSaved);

            Assert.IsTrue(File.Exists(fConfigSaved),
                string.Format("File not saved! file '{0}' NOT FOUND!", Path.GetFullPath(fConfigSaved)));
            
            XMLComparer xmlComparer = new XMLComparer(aFilename, fConfigSaved);
            xmlComparer.CompareXMLWithFind(true);
        }

        private void SaveEldoc(BrokerDataClasses.Transit.TD target, string eldocSaveFilename)
        {
            List<SaveObject> doList = new List<SaveObject>() {target};
            // The template is looked up in the Templates folder under the application path.
            // CreateDocument is called here on ElDocSaveWrapper with four arguments.
            string xmlTemplate = Path.Combine(BaseTest.fAppPath, "Templates", "tdtesadout.xml");
            ElDocSaveWrapper wrap = new ElDocSaveWrapper();
            wrap.XMLTemplate = xmlTemplate;
            TestUtils.DeleteFile(eldocSaveFilename);
            Assert.IsTrue(wrap.CreateDocument(doList, eldocSaveFilename, false, 0));
            Assert.IsTrue(File.Exists(eldocSaveFilename),
                string.Format("File not saved! file '{0}' NOT FOUND!", Path.GetFullPath(eldocSaveFilename)));
        }

        private void LoadTD(BrokerDataClasses.Transit.TD target, string fileName)
        {
            // Fails with the full path, before loading, when the file is missing.
            Assert.IsTrue(File.Exists(fileName),
                string.Format("Can't LoadTD! file '{0}' NOT FOUND!", Path.GetFullPath(fileName)));
            target.LoadFromFile(fileName);
        }

        private void SaveTD(BrokerDataClasses.Transit.TD target, string fileName, FileType fileType)
        {
            target.SaveToFile(fileName, fileType);
        }

        private void SaveTDFile(BrokerDataClasses.Transit.TD target, string saveToFilename)
        {
            // Removes any previous output before the .xd3 save, so the existence check in the
            // round trip reflects this save.
            TestUtils.DeleteFile(saveToFilename);

            // for .xd3 saving only
            const FileType fileType = FileType.XD3;
            SaveTD(target, saveToFilename, fileType);
        }
    }
}
