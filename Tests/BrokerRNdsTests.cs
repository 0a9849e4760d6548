using System;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// Пониженные ставки НДС: какая ставка подходит коду ТН ВЭД и документам графы 44, кэш ставок.
    /// </summary>
    [TestClass]
    public class BrokerRNdsTests
    {
        [TestCleanup]
        public void Cleanup()
        {
            NdsRatesContext.Clear();
        }

        [TestMethod]
        public void AReducedRateFitsByCodePrefixDocumentAndDate()
        {
            NdsRatesContext.Clear();
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "8359", TaxAdvalor = 5, ReducedNdsDocCodes = "01101, 01011" });
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "8360", TaxAdvalor = 5, HasException = 1 });
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "8361", TaxAdvalor = 8, EndDate = new DateTime(2025, 12, 31) });
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "%", TaxAdvalor = 12, EndDate = new DateTime(2025, 12, 31) });
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "%", TaxAdvalor = 16, BeginDate = new DateTime(2026, 1, 1) });
            NdsRatesContext.Load(new DateTime(2026, 2, 1));

            Assert.IsTrue(NdsRatesContext.HasReducedRate("8359000000", new[] { "01011" }));
            Assert.IsFalse(NdsRatesContext.HasReducedRate("8359000000", new[] { "99999" }));
            Assert.IsFalse(NdsRatesContext.HasReducedRate("8360000000", new string[0]));
            Assert.IsFalse(NdsRatesContext.HasReducedRate("8361000000", new string[0]));
            Assert.AreEqual(0, NdsRatesContext.GetRates(null, new[] { "01101" }).Count);
            Assert.AreEqual(16m, NdsRatesContext.GetBaseRate("8359000000").TaxAdvalor);
            Assert.AreEqual(12m, NdsRatesContext.GetBaseRate(new DateTime(2025, 6, 1), "8359000000").TaxAdvalor);
        }
    }
}
