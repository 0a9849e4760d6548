using System;
using System.Security;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Account;
using STS.Info;

namespace Tests
{
    [TestClass]
    public class STSInfoTests
    {
        [TestMethod]
        public void VirtualKeyWithoutValidTicketIsRefused()
        {
            // No ticket is stored for this key, and the test host carries no vendor strong name.
            var key = new KeyInfo(false) { Key = SectorAccountTests.NewKey(4000000024, WorkplaceType.OnPremises) };
            bool loaded;
            try
            {
                loaded = LicContext.LoadVirtualKey(key);
            }
            catch (TypeInitializationException ex)
            {
                // LicContext's own caller check (a SecurityException; without host evidence under Mono, MissingMethodException).
                Assert.IsTrue(ex.InnerException is SecurityException || ex.InnerException is MissingMethodException, ex.ToString());
                loaded = false;
            }
            Assert.IsFalse(loaded);
            Assert.IsFalse(key.IsAllowSTS);
        }

        [TestMethod]
        public void DeclensionOfDays()
        {
            Assert.AreEqual("день", Sector.Core.Utils.GetDeclension(1, "день", "дня", "дней"));
            Assert.AreEqual("дня", Sector.Core.Utils.GetDeclension(2, "день", "дня", "дней"));
            Assert.AreEqual("дней", Sector.Core.Utils.GetDeclension(5, "день", "дня", "дней"));
            Assert.AreEqual("дней", Sector.Core.Utils.GetDeclension(11, "день", "дня", "дней"));
            Assert.AreEqual("день", Sector.Core.Utils.GetDeclension(21, "день", "дня", "дней"));
        }
    }
}
