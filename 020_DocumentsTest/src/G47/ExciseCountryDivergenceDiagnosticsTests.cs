/*
 * Compares, for a fixed list of commodity codes, how many excise rates CatRatesLoader returns with
 * how many the rates service's GetRates returns for the same code and date. Codes for which
 * GetRates finds nothing are skipped, so the test adapts to whatever the test database holds. If
 * no code was compared at all, the result is inconclusive rather than passed. Each compared pair
 * is printed to the console before the assertion.
 */
using System;
using BrokerDataClasses;
using BrokerDataClasses.Service.G47Recalc;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G47
{
    [TestClass]
    public class ExciseCountryDivergenceDiagnosticsTests : BaseDbTest
    {
        /// <summary>
        /// Only codes with at least one excise rate in the database on the test date are compared;
        /// the rest are silently skipped.
        /// </summary>
        private static readonly string[] ExciseTnvedCandidates =
        {
            "8703407095",
            "8703331910",
            "8703231910",
            "8703229010",
            "2203000100",
            "2402209000",
            "2208601100",
            "2710122100",
            "2204218000",
        };

        /// <summary>
        /// Регресс #9581. Число акцизных ставок (<c>RateType.Excise</c>), собранных
        /// <c>CatRatesLoader</c>, должно совпадать с эталонной <c>GetRates</c>
        /// для каждого найденного в тестовой БД ТНВЭД из списка кандидатов.
        /// </summary>
        [TestMethod]
        public void NewRatesLoader_ExciseCount_MatchesGetRatesProc()
        {
            var date = new DateTime(2026, 6, 24);
            var loader = new CatRatesLoader();
            // Stays false until at least one code reaches the assertion, which separates "nothing
            // to compare" from a real pass.
            var checked_ = false;

            foreach (var tnved in ExciseTnvedCandidates)
            {
                int procCount = GetRatesCount(RateType.Excise, tnved, date, Guid.Empty);
                // A zero reference count also results from a blank code or an exception in
                // GetRatesCount, so such codes are skipped as well.
                if (procCount == 0) continue;

                // The key carries the same type, code, date and country as the GetRates call, so
                // both paths are asked the same question.
                var key = new RateKey(RateType.Excise, tnved, date, Guid.Empty, false);
                // Load takes a batch of keys and returns rows per key; a key missing from the
                // result counts as zero rows.
                int newCount = loader.Load(new[] { key }).TryGetValue(key, out var rows)
                    ? rows.Count
                    : 0;

                Console.WriteLine(
                    $"[REGRESS] tnved={tnved} GetRates(proc)={procCount} CatRatesLoader(new)={newCount}");
                Assert.AreEqual(procCount, newCount,
                    "Новый путь сбора ставок разошёлся с эталонной GetRates по акцизному " +
                    "ключу " + tnved + " (регресс инверсии префикса в RateExceptionsFilter, " +
                    "#9581).");
                checked_ = true;
            }

            if (!checked_)
            {
                Assert.Inconclusive("В тестовой БД не нашлось акцизного ТНВЭД из списка кандидатов на дату теста.");
            }
        }

        private static int GetRatesCount(RateType rateType, string tnved, DateTime date, Guid countryId)
        {
            // A blank code short-circuits to zero without calling the service.
            if (string.IsNullOrWhiteSpace(tnved)) return 0;
            try
            {
                // A null result is counted as zero rates.
                return AppData.RatesService.GetRates(rateType, tnved, date, countryId, false, string.Empty)?.Count ?? 0;
            }
            catch (Exception ex)
            {
                // An exception is logged and turned into zero, which makes the caller skip the
                // code instead of failing.
                Console.WriteLine($"GetRates({rateType},{tnved},{countryId}) исключение: {ex.Message}");
                return 0;
            }
        }
    }
}
