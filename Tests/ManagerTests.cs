using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Manager;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses;
using Sector.Core;

namespace Tests
{
    [TestClass]
    public class ManagerTests
    {
        // The launcher's pipe name is fixed: a machine-wide lock keeps two test runs from meeting on it.
        private FileStream pipeLock;

        [TestInitialize]
        public void TakePipe()
        {
            pipeLock = new FileStream(Path.Combine(Path.GetTempPath(), "Manager.PipesHelper.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            while (true)
            {
                try { pipeLock.Lock(0, 1); return; }
                catch (IOException) { Thread.Sleep(100); }
            }
        }

        [TestCleanup]
        public void ReleasePipe() => pipeLock.Dispose();

        [TestMethod]
        public void SecondCopyHandsItsFileToTheRunningOne()
        {
            // The running copy listens once the named event wakes it; the second copy sends its file.
            var received = Task.Run(() => PipesHelper.GetMsg());
            PipesHelper.Send(@"C:\Обмен\GTM_ExpressDT 1.xml");
            Assert.IsTrue(received.Wait(10000));
            Assert.AreEqual(@"C:\Обмен\GTM_ExpressDT 1.xml", received.Result);
        }

        [TestMethod]
        public void HandOverGivesUpWithoutTheOtherSide()
        {
            // The listener gets nothing and goes back to waiting; a sender with no running copy fails.
            Assert.IsNull(PipesHelper.GetMsg());
            Assert.ThrowsException<TimeoutException>(() => PipesHelper.Send("a.xml"));
        }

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

        /// <summary>
        /// The row the module's list (its main window's start page) builds from one record inserted
        /// with the given SQL; the record is removed afterwards.
        /// </summary>
        internal static DocData ListRow(string assembly, string listType, string table, string insert)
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
