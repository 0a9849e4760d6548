using System;
using System.Threading.Tasks;
using Manager;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class ManagerTests
    {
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
