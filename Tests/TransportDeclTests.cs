using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using BrokerDataClasses;
using BrokerDataClasses.TDTransport;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;

namespace Tests
{
    /// <summary>
    /// 015_TransportDecl: the declaration's .xd3 file (bSaveToFile, LoadTDFromFile) and the tab
    /// header that follows the declaration number. The windows are WPF and the lists need SQL Server.
    /// </summary>
    [TestClass]
    public class TransportDeclTests
    {
        /// <summary>
        /// Save to file and open from file: the data comes back, the header names the document as a
        /// transport declaration in the current format, and a change of the number raises HeaderName.
        /// </summary>
        [TestMethod]
        public void Xd3File_RoundTrip()
        {
            TDTransportMain data = new TDTransportMain();
            List<string> changed = new List<string>();
            data.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            data.IsImport = true;
            data.CustomsCode = "10702020";
            data.Date = new DateTime(2021, 3, 5);
            data.RegTransportModeCode = "31";
            data.GTDNumber = "0001234";
            data.G4FullName = "ТОО Декларант";
            data.Comment = "рейс 7";
            CollectionAssert.Contains(changed, "HeaderName");
            Assert.AreEqual("10702020/050321/31 0001234", data.GetNumID());

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xd3");
            try
            {
                data.SaveToFile(file, FileType.TTD);
                XElement root = XElement.Load(file);
                Assert.AreEqual(((int)DocumentType.TDTransport).ToString(), (string)root.Attribute("DocumentType"));
                Assert.AreEqual(((int)FileType.TTD).ToString(), (string)root.Attribute("FileType"));

                TDTransportMain loaded = new TDTransportMain();
                loaded.LoadFromFile(file);
                Assert.IsTrue(loaded.IsImport);
                Assert.AreEqual("10702020/050321/31 0001234", loaded.GetNumID());
                Assert.AreEqual("ТОО Декларант", loaded.G4FullName);
                Assert.AreEqual("рейс 7", loaded.Comment);
                Assert.AreEqual(TDTransportMain.CurrentVersion, loaded.loadedVersion);
                Assert.IsTrue(loaded.IsNew && loaded.isNeedSave());
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// A file of another document or without the Root header is refused; a declaration written
        /// in format version 1 loads with loadedVersion 1, which makes the window warn of conversion.
        /// </summary>
        [TestMethod]
        public void LoadFromFile_RefusesOtherFiles_ReportsOldFormat()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xd3");
            try
            {
                File.WriteAllText(file, "<Root DocumentType=\"" + (int)DocumentType.GTD + "\" Date=\"05.03.2021\" Version=\"1\" FileType=\"0\"><TDTransportMain/></Root>");
                Assert.ThrowsException<Exception>(() => new TDTransportMain().LoadFromFile(file));
                File.WriteAllText(file, "<TDTransportMain><GTDNumber>1</GTDNumber></TDTransportMain>");
                Assert.ThrowsException<Exception>(() => new TDTransportMain().LoadFromFile(file));

                File.WriteAllText(file, "<Root DocumentType=\"" + (int)DocumentType.TDTransport + "\" Date=\"05.03.2021\" Version=\"1\" FileType=\"0\">"
                    + "<TDTransportMain><RegNumber><GTDNumber>0000077</GTDNumber></RegNumber><Version>1</Version></TDTransportMain></Root>");
                TDTransportMain old = new TDTransportMain();
                old.LoadFromFile(file);
                Assert.AreEqual("0000077", old.GTDNumber);
                Assert.AreEqual(1, old.loadedVersion);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void TransportDeclListShowsTheDeclarationNumberAndDirection()
        {
            DocData row = ManagerTests.ListRow("TransportDecl", "TransportDecl.TransDataShow", "TDTransport",
                "insert [TDTransport]([ID],[IsImport],[CustomsCode],[RegTransportModeCode],[GTDNumber],[G4FullName],[Date]) values(@id,1,'10702020','31','0001234',N'ТОО Перевозчик','20210305')");
            Assert.AreEqual("10702020/050321/31 0001234", row.NumID);
            Assert.AreEqual("ИМ", row.Direction);
            Assert.AreEqual("ТОО Перевозчик", row.forwarder);
        }
    }
}
