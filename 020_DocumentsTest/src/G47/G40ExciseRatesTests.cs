/*
 * Tests how excise is handled for a goods item in an import declaration with regime code "40"
 * while the global "calculate G47 from column 40" setting is on. Each test wraps its work in a
 * scope that sets that flag and restores the old value afterwards. Each test picks a TN VED code
 * from a fixed candidate list by asking the rates service, and stops as inconclusive when no
 * candidate fits. It then builds a goods item with one column-40 document and runs either
 * CalcG47Lines or one of the GetRates overloads before checking excise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Cat.Desktop.SDK.Enums;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;
using RateType = BrokerDataClasses.RateType;

namespace DocumentsTest.G47
{
    /// <summary>
    /// Inherits BaseDbTest because the helpers read rates and dictionaries through the global
    /// AppData, so results depend on the data behind it.
    /// </summary>
    [TestClass]
    public class G40ExciseRatesTests : BaseDbTest
    {
        [TestMethod]
        public void CalcStzG40_ExciseAdded_WhenG40HasExcise()
        {
            using (new G47CalcFromG40Scope(true))
            {
                var date = new DateTime(2024, 6, 1);
                // Candidates are tried in the order given, and the first one with at least one
                // excise rate on the date wins.
                var tnved = FindTnvedWithExcise(date, Guid.Empty, "2203000100", "2402209000", "2208601100", "2710122100", "2204218000");
                if (tnved == null)
                {
                    // Assert.Inconclusive throws, so the goods item below is only built when a
                    // code was found.
                    Assert.Inconclusive("Excise rates not found for candidate TN VED codes. Check test DB rates.");
                }
                var goody = CreateStzGoodyWithG40(date, tnved, 1000m, 100m);

                goody.CalcG47Lines(true);

                // Only excise payment lines with LineNumber 1 are counted, so excise lines with
                // other numbers do not affect either excise test.
                var exciseLines = goody.g47.List.Where(s =>
                    s.ItemType == G47ItemType.Payment &&
                    s.PaymentType == PaymentType.ExcisePayment &&
                    s.LineNumber == 1).ToList();

                Assert.IsTrue(exciseLines.Any(), "Ожидалась строка акциза при расчете от графы 40 для акцизного товара.");
                // The expected base 1000 is the customsCost passed to CreateStzGoodyWithG40, which
                // goes into both g45 and the column-40 document, checked within 0.01.
                Assert.AreEqual(1000m, exciseLines.First().TaxBase, 0.01m, "Основа акциза должна рассчитываться от стоимости графы 40.");
            }
        }

        [TestMethod]
        public void CalcStzG40_NoExcise_WhenG40HasNoExcise()
        {
            using (new G47CalcFromG40Scope(true))
            {
                var date = new DateTime(2024, 6, 1);
                // The opposite search: the first candidate for which the rates service returns no
                // excise rate.
                var tnved = FindTnvedWithoutExcise(date, Guid.Empty, "0101210000", "8471300000", "6109100000", "0701900000", "9403609000");
                if (tnved == null)
                {
                    Assert.Inconclusive("Non-excise TN VED candidates returned excise rates. Check test DB rates.");
                }

                var goody = CreateStzGoodyWithG40(date, tnved, 1000m, 100m);

                goody.CalcG47Lines(true);

                var exciseLines = goody.g47.List.Where(s =>
                    s.ItemType == G47ItemType.Payment &&
                    s.PaymentType == PaymentType.ExcisePayment &&
                    s.LineNumber == 1).ToList();

                // Zero lines here, together with the previous test, shows excise depends on the
                // code's rates rather than always or never being added.
                Assert.AreEqual(0, exciseLines.Count, "Акциз не должен рассчитываться для неакцизного товара в графе 40.");
            }
        }

        [TestMethod]
        public void GetRates_Stz_DoesNotSelectExcise()
        {
            using (new G47CalcFromG40Scope(true))
            {
                var date = new DateTime(2024, 6, 1);
                var tnved = FindTnvedWithExcise(date, Guid.Empty, "2203000100", "2402209000", "2208601100", "2710122100", "2204218000");
                if (tnved == null)
                {
                    Assert.Inconclusive("Excise rates not found for candidate TN VED codes. Check test DB rates.");
                }
                var goody = CreateStzGoodyWithG40(date, tnved, 1000m, 100m);
                var regime = (sprRegime)BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictID.GTDRegime);
                // If the regime dictionary has no excise for import under this regime code, a null
                // result below would prove nothing, so the test stops as inconclusive.
                if (!regime.ExciseExists(Direction.Import, ((GTD)goody.MainObject).Regime.RegimeCode))
                {
                    Assert.Inconclusive("Excise is not enabled for the current regime in test DB.");
                }
                // Non-null placeholders are set first, so the null checks after GetRates show that
                // the call actively cleared both excise selections rather than leaving them
                // untouched.
                goody.SelectedExcise = new RateInfo();
                goody.SelectedExcise2 = new RateInfo();

                goody.GetRates(false);

                Assert.IsNull(goody.SelectedExcise, "В режиме СТЗ не должна подбираться ставка акциза.");
                Assert.IsNull(goody.SelectedExcise2, "В режиме СТЗ не должна подбираться вторая ставка акциза.");
            }
        }

        [TestMethod]
        public void GetRatesCache_Stz_DoesNotSelectExcise()
        {
            using (new G47CalcFromG40Scope(true))
            {
                var date = new DateTime(2024, 6, 1);
                var tnved = FindTnvedWithExcise(date, Guid.Empty, "2203000100", "2402209000", "2208601100", "2710122100", "2204218000");
                if (tnved == null)
                {
                    Assert.Inconclusive("Excise rates not found for candidate TN VED codes. Check test DB rates.");
                }
                var goody = CreateStzGoodyWithG40(date, tnved, 1000m, 100m);
                var regime = (sprRegime)BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictID.GTDRegime);
                if (!regime.ExciseExists(Direction.Import, ((GTD)goody.MainObject).Regime.RegimeCode))
                {
                    Assert.Inconclusive("Excise is not enabled for the current regime in test DB.");
                }
                goody.SelectedExcise = new RateInfo();
                goody.SelectedExcise2 = new RateInfo();
                // Covers the cache-taking GetRates overload, starting from an empty dictionary
                // keyed by RateRequestKey.
                var cache = new Dictionary<RateRequestKey, System.ComponentModel.BindingList<RateInfo>>();

                goody.GetRates(cache, false);

                Assert.IsNull(goody.SelectedExcise, "В режиме СТЗ не должна подбираться ставка акциза.");
                Assert.IsNull(goody.SelectedExcise2, "В режиме СТЗ не должна подбираться вторая ставка акциза.");
            }
        }

        private static GTDGoody CreateStzGoodyWithG40(DateTime gtdDate, string tnved, decimal customsCost, decimal netWeight)
        {
            // The parent declaration supplies the date, import direction, regime code "40" and
            // AutoCalcG47 that the calculation reads.
            var goody = new GTDGoody(new GTD(null) { gA = { Date = gtdDate }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true });
            // The goods fields are assigned between IsLoaded false and IsLoaded true; keep new
            // field assignments inside this pair.
            goody.IsLoaded = false;
            goody.g33 = tnved;
            goody.g37.G37_1 = "40";
            goody.g37.G37_2 = "77";
            goody.g38 = netWeight;
            goody.g45 = customsCost;
            goody.g34.Code = string.Empty;
            goody.IsLoaded = true;

            // The single column-40 document repeats the code, date, cost and weight of the goods
            // item and is marked calculable, so calculation from column 40 has one source row.
            goody.g40.List.Add(new DocG40(goody)
            {
                TNVEDCode = tnved,
                DocDate = gtdDate,
                CustomsCost = customsCost,
                NetWeight = netWeight,
                NetWeightQuantity = netWeight,
                IsCalculatable = true
            });
            return goody;
        }

        /// <summary>
        /// Returns null when no candidate qualifies, including when the list is empty.
        /// </summary>
        private static string FindTnvedWithExcise(DateTime date, Guid countryId, params string[] candidates)
        {
            foreach (var tnved in candidates)
            {
                if (HasExciseRates(tnved, date, countryId))
                {
                    return tnved;
                }
            }

            return null;
        }

        /// <summary>
        /// Same walk as FindTnvedWithExcise with the check inverted, so a service that fails for a
        /// code never makes it count as non-excise, because HasExciseRates stops the test instead.
        /// </summary>
        private static string FindTnvedWithoutExcise(DateTime date, Guid countryId, params string[] candidates)
        {
            foreach (var tnved in candidates)
            {
                if (!HasExciseRates(tnved, date, countryId))
                {
                    return tnved;
                }
            }

            return null;
        }

        private static bool HasExciseRates(string tnved, DateTime date, Guid countryId)
        {
            // A blank code counts as having no excise without calling the service.
            if (string.IsNullOrWhiteSpace(tnved))
            {
                return false;
            }

            try
            {
                var rates = BrokerDataClasses.AppData.RatesService.GetRates(RateType.Excise, tnved, date, countryId, false, string.Empty);
                // A null result and an empty list both count as no excise.
                return rates != null && rates.Count > 0;
            }
            catch (Exception e)
            {
                // A failing rates lookup marks the test inconclusive instead of failing it, since
                // it says nothing about the code under test.
                Assert.Inconclusive($"Не удалось получить ставки акциза для '{tnved}': {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Saves the current IsCalcFromG40 in the constructor and writes it back in Dispose; it
        /// must be used in a using block, or the changed global flag would stay set for later
        /// tests.
        /// </summary>
        private sealed class G47CalcFromG40Scope : IDisposable
        {
            private readonly bool _isCalcFromG40;

            public G47CalcFromG40Scope(bool isCalcFromG40)
            {
                var property = BrokerDataClasses.AppData.Properties.G47;
                _isCalcFromG40 = property.IsCalcFromG40;
                property.IsCalcFromG40 = isCalcFromG40;
            }

            public void Dispose()
            {
                BrokerDataClasses.AppData.Properties.G47.IsCalcFromG40 = _isCalcFromG40;
            }
        }
    }
}
