/*
 * Tests the goods NDS logic when rates or g33 are missing. The first test checks
 * G47Property.GetDefaultNDS with an empty rate context. The second runs GetNDSRates with custom
 * NDS off and stored NDS data removed. The third runs CalcG47Lines with an empty g33 and compares
 * the result against a second goods object whose SelectedNDS comes from
 * LegacyProductionNdsBaseline.PredictSelectedNds. The disposable scopes swap shared static state,
 * either the G47 settings or the private static fields of NdsRatesContext reached by reflection,
 * and restore it on Dispose. They must therefore be used in a using block so later tests see the
 * original state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrokerDataClasses;
using BrokerDataClasses.Property;
using BrokerDataClasses.Spr;
using Cat.Desktop.SDK.Entities;
using Kernel.Services;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Core;
using UnitTests;

namespace DocumentsTest.G47
{
    [TestClass]
    public class NdsRateInitializationWithoutTnvedTests : BaseDbTest
    {
        /// <summary>
        /// With no rates loaded, the expected values match
        /// LegacyProductionNdsBaseline.GetDefaultNds: 12 on the day before the change date and 16
        /// on it.
        /// </summary>
        [TestMethod]
        public void GetDefaultNDS_WhenBaseRateIsUnavailable_FallsBackToLegacyValues()
        {
            using (new EmptyNdsRatesScope())
            {
                Assert.AreEqual(12m, G47Property.GetDefaultNDS(new DateTime(2025, 12, 31)));
                Assert.AreEqual(16m, G47Property.GetDefaultNDS(new DateTime(2026, 1, 1)));
            }
        }

        [TestMethod]
        public void GetNDSRates_WhenCustomNdsDisabled_AndStoredNdsIsMissing_DoesNotThrow()
        {
            // Both values are global settings, captured here so the finally block restores them
            // even when the assertion fails.
            var previousValue = PropertiesData.GetValue(_PropertiesEnum.NDS_G47_DATA);
            var previousUseCustomNds = AppData.Properties.G47.UseCustomNDS;

            try
            {
                PropertiesData.SetValue(_PropertiesEnum.NDS_G47_DATA, null);
                AppData.Properties.G47.UseCustomNDS = false;

                using (new EmptyNdsRatesScope())
                {
                    var goody = CreateMinimalImportGoody(new DateTime(2026, 2, 1));

                    goody.GetNDSRates(false);

                    // With no rates, 0 means no rate was selected, and reaching this line shows
                    // nothing threw.
                    Assert.AreEqual(0m, goody.SelectedNDS, "Без базовой ставки и без пользовательского НДС расчет не должен падать.");
                }
            }
            finally
            {
                PropertiesData.SetValue(_PropertiesEnum.NDS_G47_DATA, previousValue);
                AppData.Properties.G47.UseCustomNDS = previousUseCustomNds;
            }
        }

        [TestMethod]
        public void CalcG47Lines_WhenTnvedIsEmpty_MatchesLegacyProductionBaseline()
        {
            var calculationDate = new DateTime(2026, 2, 1);
            var expectedNdsRate = 16m;

            // This is the same single '%' rate of 16 that ReducedNdsRatesScope puts into
            // NdsRatesContext, so both calculations start from identical rates.
            var rates = new[]
            {
                new RateInfo
                {
                    GroupeCode = "%",
                    TaxAdvalor = expectedNdsRate,
                    ReducedNdsDocCodes = null,
                    HasException = 0,
                    Comment = "Базовая ставка НДС"
                }
            };

            // With custom NDS off and a value of 0, PredictSelectedNds takes the base-rate path.
            // The scopes are disposed in reverse order.
            using (new G47SettingsScope(useCustomNds: false, nds: 0m))
            using (new ReducedNdsRatesScope(calculationDate, expectedNdsRate))
            {
                var goody = CreateMinimalImportGoody(calculationDate);
                var baselineGoody = CreateMinimalImportGoody(calculationDate);

                // PredictSelectedNds returns the stored value untouched while IsLoaded is false,
                // so switching it back to true below is required.
                goody.IsLoaded = false;
                baselineGoody.IsLoaded = false;

                // An empty g33 makes GetRates return nothing, so when the rate branch runs the
                // expected value is the '%' base rate, 16.
                goody.g33 = string.Empty;
                baselineGoody.g33 = string.Empty;

                goody.SelectedNDS = 0m;
                baselineGoody.SelectedNDS = 0m;

                goody.IsLoaded = true;
                baselineGoody.IsLoaded = true;

                // Stamps calculationDate on the cache, so the Load inside PredictSelectedNds for
                // that day keeps these rates and does not call the rates service.
                LegacyProductionNdsBaseline.SetupRates(calculationDate, rates);

                var currencies = (sprCurrency)AppData.Dictionarys.GetDictionary((int)Enums.DictionaryType.sprCurrency);
                var sprUnits = (sprUnits)AppData.Dictionarys.GetDictionary((int)Enums.DictionaryType.sprUnits);
                var expectedSelectedNds = LegacyProductionNdsBaseline.PredictSelectedNds(
                    baselineGoody,
                    calculationDate,
                    AppData.Properties.G47.UseCustomNDS,
                    AppData.Properties.G47.NDS,
                    currencies,
                    sprUnits);
                // The baseline takes the predicted rate before its own CalcG47Lines, so its g47
                // can be compared with the one the tested goods computes independently.
                baselineGoody.SelectedNDS = expectedSelectedNds;

                baselineGoody.CalcG47Lines(true);
                goody.CalcG47Lines(true);

                Assert.AreEqual(
                    expectedSelectedNds,
                    goody.SelectedNDS,
                    "SelectedNDS должен совпадать с эталонным production baseline из прошлого коммита.");

                Assert.AreNotEqual(
                    "ZZ",
                    goody.g36.NDS.Code,
                    "При ненулевой ставке НДС преференция в гр.36 не должна становиться 'ZZ'.");

                // Compare47GTDFluent signals a mismatch by throwing AssertFailedException;
                // catching it only adds context to the failure message.
                try
                {
                    GTDComparer.Compare47GTDFluent(
                        (GTD)baselineGoody.MainObject,
                        (GTD)goody.MainObject);
                }
                catch (AssertFailedException ex)
                {
                    Assert.Fail($"Графа 47 не совпала с legacy production baseline: {ex.Message}");
                }

                // FirstOrDefault returns null when no line matches, so a missing NDS line fails
                // the next assertion instead of throwing.
                var ndsLine = goody.g47.List.FirstOrDefault(s =>
                    s.ItemType == G47ItemType.G47
                    && s.PaymentType == PaymentType.NDS);

                Assert.IsNotNull(ndsLine, "Ожидалась строка НДС после пересчета.");
                Assert.AreEqual(
                    expectedSelectedNds,
                    ndsLine.Rate,
                    "Ставка НДС в гр.47 должна совпадать с SelectedNDS из legacy production baseline.");
            }
        }

        /// <summary>
        /// Swaps UseCustomNDS and NDS on the shared AppData G47 settings and restores the captured
        /// values on Dispose.
        /// </summary>
        private sealed class G47SettingsScope : IDisposable
        {
            private readonly bool _useCustomNds;
            private readonly decimal _nds;

            public G47SettingsScope(bool useCustomNds, decimal nds)
            {
                var settings = AppData.Properties.G47;
                _useCustomNds = settings.UseCustomNDS;
                _nds = settings.NDS;
                settings.UseCustomNDS = useCustomNds;
                settings.NDS = nds;
            }

            public void Dispose()
            {
                var settings = AppData.Properties.G47;
                settings.UseCustomNDS = _useCustomNds;
                settings.NDS = _nds;
            }
        }

        private sealed class ReducedNdsRatesScope : IDisposable
        {
            /// <summary>
            /// If a field name changes, GetField returns null and the constructor fails with a
            /// NullReferenceException on GetValue.
            /// </summary>
            private static readonly FieldInfo RatesField = typeof(NdsRatesContext).GetField("_rates", BindingFlags.NonPublic | BindingFlags.Static);
            private static readonly FieldInfo LoadedDateField = typeof(NdsRatesContext).GetField("_loadedDate", BindingFlags.NonPublic | BindingFlags.Static);
            private static readonly FieldInfo IsTestRatesInjectedField = typeof(NdsRatesContext).GetField("_isTestRatesInjected", BindingFlags.NonPublic | BindingFlags.Static);
            private readonly RateInfo[] _previousRates;
            private readonly DateTime _previousLoadedDate;
            private readonly bool _previousIsTestRatesInjected;

            public ReducedNdsRatesScope(DateTime date, decimal baseRate)
            {
                var rates = (List<RateInfo>)RatesField.GetValue(null);
                // Takes a snapshot array, because the live list is cleared next and refilled from
                // this copy on Dispose.
                _previousRates = rates.ToArray();
                _previousLoadedDate = (DateTime)LoadedDateField.GetValue(null);
                _previousIsTestRatesInjected = (bool)IsTestRatesInjectedField.GetValue(null);

                // Leaves the context with a single catch-all '%' rate of baseRate, loaded for
                // date's day, with the injected flag set.
                rates.Clear();
                rates.Add(new RateInfo
                {
                    GroupeCode = "%",
                    TaxAdvalor = baseRate,
                    ReducedNdsDocCodes = null,
                    HasException = 0,
                    Comment = "Базовая ставка НДС"
                });
                LoadedDateField.SetValue(null, date.Date);
                IsTestRatesInjectedField.SetValue(null, true);
            }

            public void Dispose()
            {
                var rates = (List<RateInfo>)RatesField.GetValue(null);
                // The same list instance is refilled rather than replaced, so the static field
                // keeps pointing at the object it held before.
                rates.Clear();
                rates.AddRange(_previousRates);
                LoadedDateField.SetValue(null, _previousLoadedDate);
                IsTestRatesInjectedField.SetValue(null, _previousIsTestRatesInjected);
            }
        }

        private sealed class EmptyNdsRatesScope : IDisposable
        {
            private static readonly FieldInfo RatesField = typeof(NdsRatesContext).GetField("_rates", BindingFlags.NonPublic | BindingFlags.Static);
            private static readonly FieldInfo LoadedDateField = typeof(NdsRatesContext).GetField("_loadedDate", BindingFlags.NonPublic | BindingFlags.Static);
            private static readonly FieldInfo IsTestRatesInjectedField = typeof(NdsRatesContext).GetField("_isTestRatesInjected", BindingFlags.NonPublic | BindingFlags.Static);
            private readonly RateInfo[] _previousRates;
            private readonly DateTime _previousLoadedDate;
            private readonly bool _previousIsTestRatesInjected;

            /// <summary>
            /// Takes the same snapshot as ReducedNdsRatesScope but leaves the list empty with
            /// MinValue as the loaded date.
            /// </summary>
            public EmptyNdsRatesScope()
            {
                var rates = (List<RateInfo>)RatesField.GetValue(null);
                _previousRates = rates.ToArray();
                _previousLoadedDate = (DateTime)LoadedDateField.GetValue(null);
                _previousIsTestRatesInjected = (bool)IsTestRatesInjectedField.GetValue(null);

                rates.Clear();
                LoadedDateField.SetValue(null, DateTime.MinValue);
                IsTestRatesInjectedField.SetValue(null, true);
            }

            public void Dispose()
            {
                var rates = (List<RateInfo>)RatesField.GetValue(null);
                rates.Clear();
                rates.AddRange(_previousRates);
                LoadedDateField.SetValue(null, _previousLoadedDate);
                IsTestRatesInjectedField.SetValue(null, _previousIsTestRatesInjected);
            }
        }

        /// <summary>
        /// Builds an import GTD with regime code '40' and AutoCalcG47 on, all of which
        /// PredictSelectedNds requires, then uses Goodys[0], which the GTD constructor is relied on
        /// to create. Fields are set while IsLoaded is false, and it is switched to true at the
        /// end.
        /// </summary>
        private static GTDGoody CreateMinimalImportGoody(DateTime date)
        {
            var gtd = new GTD(null, null)
            {
                IsLoaded = false,
                gA =
                {
                    Date = date
                },
                DateCalculate = date,
                Regime =
                {
                    Direction = Direction.Import,
                    RegimeCode = "40"
                },
                AutoCalcG47 = true
            };

            SetKztRate(gtd);

            gtd.IsLoaded = true;

            var goody = gtd.Goodys[0];
            goody.IsLoaded = false;
            goody.g37.G37_1 = "40";
            goody.g37.G37_2 = "00";
            goody.g45 = 1000m;
            goody.g38 = 100m;
            goody.SelectedSborMethod = 1;
            goody.SelectedSborOsn = 0m;
            goody.SelectedSborDop = 0m;
            goody.SelectedSborRateDisplay = string.Empty;
            goody.IsLoaded = true;
            return goody;
        }

        /// <summary>
        /// Replaces the currency list with one KZT entry at Rate 1 per Base 1, dated on gA.Date,
        /// whose CountryCode equals DefaultCountry.
        /// </summary>
        private static void SetKztRate(GTD gtd)
        {
            var currencyList = gtd.CurrencyList;
            currencyList.DefaultCountry = "398";
            currencyList.List.Clear();
            currencyList.List.Add(new CurrencyInfo(currencyList)
            {
                CurrencyID = Guid.NewGuid(),
                Code = "KZT",
                NameCurrency = "KZT",
                CountryCode = "398",
                CountryName = "KZ",
                Date = gtd.gA.Date,
                Base = 1,
                Rate = 1m,
                Status = CurrencyInfo.RateType.Nbrk
            });
        }
    }
}
