/*
 * These tests check two parts of ClientDB. UDL turns an OLE DB data link file into a SqlClient
 * connection string. The folder and file queries of a ClientDB read a list of file comparisons
 * that the test sets directly, so no database connection is opened. The list pairs two
 * FileInformation sides with a Status, and the queries group these by folder, extension and
 * status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ClientDB;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class ClientDBTests
    {
        [TestMethod]
        public void UdlGivesSqlClientStringAndRejectsFourLines()
        {
            // The data link file is written in UTF-16 (Encoding.Unicode); Provider and Persist
            // Security Info are left out of the result, and the other four keys are renamed and
            // put in a fixed order.
            string udl = Path.GetTempFileName();
            string text = "[oledb]\r\n; Everything after this line is an OLE DB initstring\r\n" +
                "Provider=SQLOLEDB.1;Password=p;Persist Security Info=True;User ID=sa;Initial Catalog=Sector;Data Source=.\\SQLEXPRESS";
            File.WriteAllText(udl, text, Encoding.Unicode);
            Assert.AreEqual("server=.\\SQLEXPRESS;database=Sector;user id=sa;password=p;", UDL.GetConnectionString(udl));
            // Two extra line breaks make the file four lines long, and GetConnectionString then
            // throws a plain Exception.
            File.WriteAllText(udl, text + "\r\n\r\n", Encoding.Unicode);
            Assert.ThrowsException<Exception>(() => UDL.GetConnectionString(udl));
        }

        [TestMethod]
        public void AnalysisGivesFileAndFolderStates()
        {
            // The constructor opens SQL Server (and shows a MessageBox on failure), so the analysis
            // result is set up as AnalyseFiles leaves it and read through the part's own queries.
            var db = (ClientDB.ClientDB)FormatterServices.GetUninitializedObject(typeof(ClientDB.ClientDB));
            var date = new DateTime(2024, 1, 5, 10, 0, 0);
            var none = new FileInformation { Path = "", RelativePath = "", Ver = "" };
            // Every file gets the same date and, unless given, size 10, so only the status and
            // version differ between entries.
            FileInformation Info(string rel, string ver, long size = 10) =>
                new FileInformation { Path = "C:\\App\\" + rel, RelativePath = rel, Ver = ver, Size = size, Date = date };
            db.FFileList = new List<SummaryFileInformation>
            {
                new SummaryFileInformation(Info("app.exe", "1.0"), Info("app.exe", "1.0"), Status.sUnchanged),
                new SummaryFileInformation(Info("bin\\a.dll", "2.0.1 (beta)"), Info("bin\\a.dll", "2.0.0"), Status.sModify),
                new SummaryFileInformation(Info("lib\\b.dll", "3.1 (note)"), Info("lib\\b.dll", "3.1"), Status.sUnchanged),
                new SummaryFileInformation(Info("doc\\readme.txt", ""), none, Status.sMissing),
                new SummaryFileInformation(none, Info("logs\\x.log", ""), Status.sNotInView),
                new SummaryFileInformation(none, Info("logs\\", "", -1), Status.sNotInView),
            };

            // Each top-level folder reports the status of its entry; lib stays sUnchanged even
            // though the version texts differ in their bracketed note. The root file app.exe gives
            // no folder, so there are four.
            var dirs = db.GetDirs("").ToDictionary(d => d.Name, d => d.Status);
            Assert.AreEqual(Status.sModify, dirs["bin"]);
            Assert.AreEqual(Status.sMissing, dirs["doc"]);
            Assert.AreEqual(Status.sNotInView, dirs["logs"]);
            Assert.AreEqual(Status.sUnchanged, dirs["lib"]);
            Assert.AreEqual(4, dirs.Count);

            // Of the six entries, GetAllFiles("") returns five.
            Assert.AreEqual(5, db.GetAllFiles("").Count);
            // With folder "" and sNone, the query returns only app.exe, the one file in the root
            // folder.
            Assert.AreEqual("app.exe", db.GetFiles("", "", Status.sNone).Single().FileDB.RelativePath);
            // The folder "*.*" reaches into subfolders, and ".DLL" matches ".dll", so the
            // extension is compared without regard to case.
            Assert.AreEqual("bin\\a.dll", db.GetFiles("*.*", ".DLL", Status.sModify).Single().FileDB.RelativePath);
            // bin holds only a modified dll, so asking for sUnchanged there gives nothing.
            Assert.AreEqual(0, db.GetFiles("bin", ".dll", Status.sUnchanged).Count);
        }
    }
}
