using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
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
        /// beside the program before its login: the server of the file is the one it connects to
        /// (a listener on this machine stands for it; no SQL Server here, so the open then fails).
        /// </summary>
        [TestMethod]
        public void StartConnectsToTheServerOfDefaultUdl()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string udl = Path.Combine(dir, "default.udl");
            try
            {
                File.WriteAllText(udl, "[oledb]\r\n; Everything after this line is an OLE DB initstring\r\n" +
                    "Provider=SQLOLEDB.1;Data Source=127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port + ";Initial Catalog=Enterprise;User ID=u;Password=p;Connect Timeout=5\r\n",
                    System.Text.Encoding.Unicode);
                Task<TcpClient> reached = server.AcceptTcpClientAsync();
                Task opening = Task.Run(() => MSSQLUtils.Connect(udl));
                Assert.IsTrue(reached.Wait(10000));
                reached.Result.Close();
                Assert.IsInstanceOfType(Assert.ThrowsException<AggregateException>(() => opening.Wait()).InnerException, typeof(System.Data.SqlClient.SqlException));
            }
            finally
            {
                server.Stop();
                Directory.Delete(dir, true);
            }
        }
    }
}
