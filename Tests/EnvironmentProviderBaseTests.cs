/*
 * Checks how a .udl file becomes SqlClient connection strings, and how MasterStart.Connect builds
 * a library manager and backup metadata from a program folder. Both tests write a Unicode OLE DB
 * .udl and read it back through the code under test. The second test works in a fresh temporary
 * folder that its finally block deletes. That test also round-trips backup metadata by serializing
 * one IBackupInfo to XML and parsing it into another from the same connector.
 */
using System;
using System.IO;
using System.Text;
using Core;
using EnvironmentProvider.Base;
using ExpImpMaster;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using sdoc_lib;
using static Isdoc_lib.ExClasses;

namespace Tests
{
    [TestClass]
    public class EnvironmentProviderBaseTests
    {
        [TestMethod]
        public void UdlGivesSqlClientStringAndDatabase()
        {
            // GetTempFileName creates an empty file, which is then overwritten with the .udl text.
            string udl = Path.GetTempFileName();
            File.WriteAllText(udl, "[oledb]\r\n; Everything after this line is an OLE DB initstring\r\n" +
                "Provider=SQLOLEDB.1;Integrated Security=SSPI;Initial Catalog=Broker;Data Source=srv\\SQL", Encoding.Unicode);
            // OLE DB keys map to SqlClient ones: Data Source becomes server and Initial Catalog
            // becomes database, and the Provider key is dropped.
            Assert.AreEqual("server=srv\\SQL;database=Broker;integrated security=SSPI;", Udl.GetConnectionString(udl));
            // GetConnectionString also fills the static DbName and ServerConnectionString. The
            // latter lacks the database part.
            Assert.AreEqual("Broker", Udl.DbName);
            Assert.AreEqual("server=srv\\SQL;integrated security=SSPI;", Udl.ServerConnectionString);
        }

        [TestMethod]
        public void ExpImpMasterStartReadsBackupInfoOfProgramFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "expimp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "default.udl"), "[oledb]\r\n; Everything after this line is an OLE DB initstring\r\n" +
                    "Provider=SQLOLEDB.1;Integrated Security=SSPI;Initial Catalog=Broker;Data Source=localhost", Encoding.Unicode);
                // With no arguments, Connect takes its connection from the folder's .udl and
                // registers the manager as SdocConnector.Connector.
                LibraryManager manager = MasterStart.Connect(dir, new string[0]);
                Assert.AreSame(manager, SdocConnector.Connector);
                Assert.AreEqual("server=localhost;database=Broker;integrated security=SSPI;", manager.ConnectionString);
                IBackupInfo info = manager.EnvProviderConnector.BackupInfo;
                Assert.AreEqual("1", info.ProgId);
                Assert.AreEqual(2, info.FileVersion);
                Assert.AreEqual(dir, info.ProgramDir);
                Assert.IsTrue(info.IsUdlExist);
                Assert.AreEqual("Broker", info.DatabaseName);
                // The server-level string must not name the database.
                StringAssert.DoesNotMatch(info.ServerConnectionString, new System.Text.RegularExpressions.Regex("Broker"));
                // No launcher in the folder: the program's own version.
                Assert.AreEqual(typeof(EnvProviderConnector).Assembly.GetName().Version.ToString(), info.ProgramVersion);
                // Not below the version from which 012 imports a backup without migration.
                Assert.IsTrue(new Version(info.ProgramVersion) >= new Version("1.9.66.3567"), info.ProgramVersion);

                // The launcher's connection wins over the .udl.
                manager = MasterStart.Connect(dir, new[] { "/Connection=\"server=localhost;database=Sector;integrated security=SSPI;\"" });
                Assert.AreEqual("server=localhost;database=Sector;integrated security=SSPI;", manager.ConnectionString);
                info = manager.EnvProviderConnector.BackupInfo;
                Assert.AreEqual("Sector", info.DatabaseName);

                // The metadata a backup carries is read back, its date as ThumbFullControlIe splits it.
                info.SetDatabaseVersion = "25";
                // Version values are set on the source object so the round trip can show they
                // survive.
                info.SetSqlServerVersion = "15.00.2000";
                // A second info object from the connector parses the XML produced by the first,
                // and the asserts compare each field.
                IBackupInfo read = manager.EnvProviderConnector.InitializeBackupInfo();
                read.GenerateObjFromXml(info.GenerateXmlFromObj("Копия", "D"));
                Assert.AreEqual("1|2|Manager|Sector|Копия|D", string.Join("|", read.ProgId, read.FileVersion, read.ProgramName, read.DatabaseName, read.XmlDescription, read.XmlBackupType));
                Assert.AreEqual(info.ProgramVersion + "|25|15.00.2000", string.Join("|", read.ProgramVersion, read.DatabaseVersion, read.SqlServerVersion));
                // XmlGenerationDate holds a date in its first ten characters and a time from
                // position 11 with hyphen separators. Replace turns these into colons so
                // TimeSpan.Parse accepts them.
                Assert.AreEqual(DateTime.Today, Convert.ToDateTime(read.XmlGenerationDate.Substring(0, 10)));
                TimeSpan.Parse(read.XmlGenerationDate.Substring(11).Replace('-', ':'));
            }
            finally
            {
                // Deletes the folder and its contents even when an assert fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
