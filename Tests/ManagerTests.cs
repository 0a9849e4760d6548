using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Manager;
using Microsoft.VisualStudio.TestTools.UnitTesting;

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
    }
}
