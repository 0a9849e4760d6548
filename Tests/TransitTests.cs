using System;
using System.IO;
using Sector.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// 022_Transit: its own files are WPF windows and SQL Server lists; its document is tested with
    /// Broker's other documents (BrokerDocumentsTests).
    /// </summary>
    [TestClass]
    public class TransitTests
    {
        /// <summary>
        /// Transit started on its own opens the connection (MSSQLUtils.Connect) from the default.udl
        /// beside the program before its login: the connection string of the file is the one it
        /// opens (no SQL Server here, so the open fails on it).
        /// </summary>
        [TestMethod]
        public void StartConnectsFromDefaultUdl()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string udl = Path.Combine(dir, "default.udl");
            try
            {
                File.WriteAllText(udl, "[oledb]\r\n; Everything after this line is an OLE DB initstring\r\n" +
                    "Provider=SQLOLEDB.1;Data Source=127.0.0.1,1;Initial Catalog=Enterprise;User ID=u;Password=p\r\n",
                    System.Text.Encoding.Unicode);
                Assert.ThrowsException<System.Data.SqlClient.SqlException>(() => MSSQLUtils.Connect(udl));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
