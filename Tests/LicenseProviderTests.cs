/*
 * Checks that updating a license on a machine without the program launcher fails both ways: the
 * synchronous call throws, and the asynchronous call reports isError true with the same message
 * through its callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LicenseProvider;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class LicenseProviderTests
    {
        [TestMethod]
        public void UpdateLicenseReportsManagerNotInstalled()
        {
            var provider = new Provider();
            var keys = new List<KeyInfo> { new KeyInfo { KeyNum = "12345" } };
            Assert.IsFalse(provider.IsLauncherInstalled());
            Assert.IsFalse(provider.AllowLauncher());
            var e = Assert.ThrowsException<Exception>(() => provider.UpdateLicense("Sector", keys, true));
            Assert.AreEqual("Диспетчер программ не установлен.", e.Message);
            // An empty key list is refused with its own message even though the launcher is also
            // missing, so the key list is checked first.
            Assert.AreEqual("keyList is empty.", Assert.ThrowsException<Exception>(() => provider.UpdateLicense("Sector", new List<KeyInfo>(), true)).Message);

            bool? isError = null;
            string msg = null;
            // The callback may run on another thread, so the test waits up to 10 seconds on the
            // event before reading what it captured.
            var done = new ManualResetEventSlim();
            provider.UpdateLicenseAsync("Sector", keys, false, (err, m) => { isError = err; msg = m; done.Set(); });
            Assert.IsTrue(done.Wait(10000));
            Assert.AreEqual(true, isError);
            Assert.AreEqual("Диспетчер программ не установлен.", msg);
        }
    }
}
