using System;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.KDTKTS;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// Ставки НДС (NdsRatesContext): пониженная ставка - ставка своей группы кода для документов графы 44, не базовая "%";
    /// строки НДС графы 47 строятся только для товаров ДТ.
    /// </summary>
    [TestClass]
    public class BrokerNdsTests
    {
        [TestCleanup]
        public void Cleanup()
        {
            NdsRatesContext.Clear();
        }

        [TestMethod]
        public void HasReducedRate_NeedsGroupAndDocument_BaseRateByDate()
        {
            NdsRatesContext.Clear();
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "%", TaxAdvalor = 12m, EndDate = new DateTime(2025, 12, 31) });
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "%", TaxAdvalor = 16m, BeginDate = new DateTime(2026, 1, 1) });
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "8359", TaxAdvalor = 5m, ReducedNdsDocCodes = "01101, 01011" });
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "8360", TaxAdvalor = 5m, HasException = 1 });

            Assert.IsTrue(NdsRatesContext.HasReducedRate("8359000000", new[] { "01011" }));
            Assert.IsFalse(NdsRatesContext.HasReducedRate("8359000000", new[] { "99999" }));
            Assert.IsFalse(NdsRatesContext.HasReducedRate("1234567890", new string[0]));
            Assert.IsFalse(NdsRatesContext.HasReducedRate("8360408844", new string[0]));
            Assert.AreEqual(12m, NdsRatesContext.GetBaseRate(new DateTime(2025, 6, 1), "8359000000").TaxAdvalor);
            Assert.AreEqual(16m, NdsRatesContext.GetBaseRate(new DateTime(2026, 2, 1), "8359000000").TaxAdvalor);
        }

        [TestMethod]
        public void CalcG47Lines_KdtKtsGoody_KeepsOnlyItsOwnRowType()
        {
            var goody = new KDTKTSGoody(new KDTKTS { IsLoaded = true }) { IsLoaded = true };

            goody.CalcG47Lines(true);

            Assert.IsTrue(goody.g47.List.All(i => i is G47ItemKDTKTS));
        }
    }
}
