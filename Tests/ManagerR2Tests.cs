using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;

namespace Tests
{
    /// <summary>
    /// 025_Manager's command line and the document lists of the modules it opens (015, 018, 034).
    /// App and the lists' main windows are WPF; the lists also need SQL Server (default.udl), so
    /// those tests are inconclusive here.
    /// </summary>
    [TestClass]
    public class ManagerR2Tests
    {
        /// <summary>
        /// "/connection=..." is handed by App and MainWindow to InitConnectionString: the launcher
        /// connects to that server, and one that doesn't answer as SQL Server leaves the connection
        /// the program had.
        /// </summary>
        [TestMethod]
        public void ConnectionArgumentIsTheServerTheLauncherConnectsTo()
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                Task<TcpClient> reached = server.AcceptTcpClientAsync();
                string before = MSSQLUtils.ConnectionString;
                MSSQLUtils.InitConnectionString("Data Source=127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port +
                    ";Initial Catalog=Enterprise;User ID=sa;Password=x;Connect Timeout=2");
                Assert.IsTrue(reached.Wait(5000));
                Assert.AreEqual(before, MSSQLUtils.ConnectionString);
            }
            finally
            {
                server.Stop();
            }
        }

        [TestMethod]
        public void TransportDeclListShowsTheDeclarationNumberAndDirection()
        {
            DocData row = ListRow("TransportDecl", "TransportDecl.TransDataShow", "TDTransport",
                "insert [TDTransport]([ID],[IsImport],[CustomsCode],[RegTransportModeCode],[GTDNumber],[G4FullName],[Date]) values(@id,1,'10702020','31','0001234',N'ТОО Перевозчик','20210305')");
            Assert.AreEqual("10702020/050321/31 0001234", row.NumID);
            Assert.AreEqual("ИМ", row.Direction);
            Assert.AreEqual("ТОО Перевозчик", row.forwarder);
        }

        [TestMethod]
        public void MDPListShowsTheCarnetAndItsRoute()
        {
            DocData row = ListRow("MDP", "MDP.MDPInfo", "mdp",
                "insert [mdp]([ID],[NumID],[TIRID],[TIRSeries],[CarrierName],[DispatchCountryName],[DestinationCountryName],[TotalPackages]) values(@id,'15','12345678','XZ',N'ТОО Перевозчик',N'КИТАЙ',N'КАЗАХСТАН',7)");
            Assert.AreEqual("15", row.NumID.TrimEnd());
            Assert.AreEqual("12345678|XZ|ТОО Перевозчик|7", string.Join("|", row.Reserve1, row.Reserve2, row.Reserve3, row.Reserve4));
            Assert.AreEqual("КИТАЙ → КАЗАХСТАН", row.forwarder + " → " + row.consignee);
        }

        [TestMethod]
        public void CashBlockListShowsTheActSumsAndFlags()
        {
            DocData row = ListRow("CashBlock", "CashBlock.CashBlockDataShow", "actdoc",
                "insert [actdoc]([ID],[NumID],[Receiver],[NoNDSCost],[NDS],[Price],[IsInvoice],[IsReport]) values(@id,'17',N'ТОО Покупатель',100.00,12.00,112.50,1,0)");
            Assert.AreEqual("17|ТОО Покупатель|100|12|112.5", string.Join("|", row.NumID, row.forwarder, row.Reserve1, row.Reserve2, row.Reserve3));
            Assert.IsTrue(row.Logical1);
            Assert.IsFalse(row.Logical2);
        }

        /// <summary>
        /// The row the module's list (its main window's start page) builds from one record inserted
        /// with the given SQL; the record is removed afterwards.
        /// </summary>
        private static DocData ListRow(string assembly, string listType, string table, string insert)
        {
            if (Type.GetType("Mono.Runtime") != null)
                Assert.Inconclusive("PresentationFramework недоступен под Mono");
            if (MSSQLUtils.Connection == null)
                MSSQLUtils.InitConnectionString("");
            if (MSSQLUtils.Connection == null)
                Assert.Inconclusive("Нет базы данных (default.udl)");
            Guid id = Guid.NewGuid();
            MSSQLUtils.ExecuteNonQuery(insert, new Dictionary<string, object> { { "@id", id } });
            try
            {
                DataShowBase list = (DataShowBase)Activator.CreateInstance(Assembly.Load(assembly).GetType(listType, true),
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { null }, null);
                list.FillDocDataList();
                return list.DocList.Single(d => d.ID == id);
            }
            finally
            {
                MSSQLUtils.ExecuteNonQuery("delete from [" + table + "] where [ID] = @id", new Dictionary<string, object> { { "@id", id } });
            }
        }
    }
}
