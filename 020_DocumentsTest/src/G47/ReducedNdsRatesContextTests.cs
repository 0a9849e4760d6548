/*
 * Tests the static NdsRatesContext rate cache and the NDS and g44 logic that eG44_ and MainWindow
 * run through private methods. Each test starts with an emptied cache and a newly inserted
 * database user, and Cleanup removes both, because the cache is static and shared by every test.
 * Cache tests read the private _rates, _loadedDate and _isLoaded fields by reflection and plant a
 * marker rate to show whether a call rebuilt the list. UI tests build GTD objects in memory,
 * create windows without running constructors and invoke private members by name, while disposable
 * scopes swap global settings, the cached rates and the rate chooser and restore them afterwards.
 */
using Sector.Core;
using DocumentsTest;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Dapper;
using Broker;
using Broker.GTD;
using BrokerDataClasses;
using BrokerDataClasses.Property;
using Core;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;
using UsersMGR.Model;
using UsersMGR.Repository;
using BrokerAppData = BrokerDataClasses.AppData;
using BrokerPaymentType = BrokerDataClasses.PaymentType;
using MSSQLUtils = Sector.Core.MSSQLUtils;
using SaveObject = Sector.Core.SaveObject;

namespace DocumentsTest.G47
{
    /// <summary>
    /// Database access comes from BaseDbTest. The only per-test instance state is the list of
    /// inserted user ids. All tests read and write the same static NdsRatesContext fields, which is
    /// why Setup and Cleanup both call Clear.
    /// </summary>
    [TestClass]
    public class ReducedNdsRatesContextTests : BaseDbTest
    {
        /// <summary>
        /// Holds the id of each user row that CreateTestUserInDb inserts. DeleteTestUserInDb
        /// deletes every id in one transaction and empties the list only when that succeeds, so a
        /// failed delete leaves the ids in place.
        /// </summary>
        private readonly List<Guid> _createdUserIds = new List<Guid>();
        /// <summary>
        /// Reflection handles to the private static _rates, _loadedDate and _isLoaded fields of
        /// NdsRatesContext, looked up once when the test class is first used. Because the fields
        /// are static, the getters below pass null as the target. If a field is renamed, GetField
        /// yields null here and every getter below throws NullReferenceException, so all cache
        /// tests fail together.
        /// </summary>
        private static readonly FieldInfo ReducedRatesField =
            typeof(NdsRatesContext).GetField(
                "_rates",
                BindingFlags.NonPublic | BindingFlags.Static);

        private static readonly FieldInfo ReducedLoadedDateField =
            typeof(NdsRatesContext).GetField(
                "_loadedDate",
                BindingFlags.NonPublic | BindingFlags.Static);

        private static readonly FieldInfo ReducedIsLoadedField =
            typeof(NdsRatesContext).GetField(
                "_isLoaded",
                BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Returns the list object stored in the field itself, not a copy, so Add or Clear on the
        /// result changes the cache. The marker entries below rely on this: they only survive if
        /// the next Load keeps the list rather than rebuilding it.
        /// </summary>
        private static List<RateInfo> GetReducedRates() =>
            (List<RateInfo>)ReducedRatesField.GetValue(null);

        /// <summary>
        /// Unboxes the stored DateTime. The tests compare it with date.Date, so they expect Load
        /// and GetBaseRate to store the requested day with no time part.
        /// </summary>
        private static DateTime GetReducedLoadedDate() =>
            (DateTime)ReducedLoadedDateField.GetValue(null);

        /// <summary>
        /// Unboxes the flag. The tests expect Load to set it to true and Clear to reset it to
        /// false.
        /// </summary>
        private static bool GetReducedIsLoaded() =>
            (bool)ReducedIsLoadedField.GetValue(null);

        /// <summary>
        /// Runs before each test. A new random user id per test keeps the inserted rows apart. The
        /// static cache is emptied so that rates added by AddRate, or fetched by Load in an earlier
        /// test, cannot change this test's result.
        /// </summary>
        [TestInitialize]
        public void Setup()
        {
            // Must come before CreateTestUserInDb, which reads the id back from AppData.UserID.
            AppData.SetUser(Guid.NewGuid(), "TestOperator");
            CreateTestUserInDb(AppData.UserID);
            NdsRatesContext.Clear();
        }

        /// <summary>
        /// Mirrors Setup in reverse: user rows first, then the cache, so the next test or class
        /// starts with neither.
        /// </summary>
        [TestCleanup]
        public void Cleanup()
        {
            DeleteTestUserInDb();
            NdsRatesContext.Clear();
        }

        /// <summary>
        /// Тест 2: Повторный вызов Load() с той же датой НЕ вызывает БД (кеш сохраняется)
        /// </summary>
        [TestMethod]
        public void Load_AfterFirstLoad_DoesNotReloadRates()
        {
            // Shows that a second Load on the same date keeps the list. The first Load fills the
            // cache and sets _isLoaded, a marker rate is appended, and the count is taken after
            // it. If the first Load left N rates, countAfterSentinel is N + 1, and the second Load
            // must leave exactly N + 1 with the marker still inside. Any rebuild of the list would
            // drop the marker.
            var testDate = new DateTime(2024, 6, 1);

            // Первая загрузка
            NdsRatesContext.Load(testDate);
            Assert.IsTrue(GetReducedIsLoaded(), "После первой загрузки _isLoaded должен быть true.");

            // Добавляем запись-маркер напрямую в список (имитируем данные из БД)
            var sentinel = new RateInfo
            {
                ID = Guid.NewGuid(),
                GroupeCode = "0000000000",
                TaxAdvalor = 99m,
                ReducedNdsDocCodes = null,
                HasException = 0
            };
            var rates = GetReducedRates();
            // Only object identity (checked through Contains) and the list count matter in the
            // assertions. The marker's GroupeCode and TaxAdvalor of 99 are never looked up.
            rates.Add(sentinel);
            int countAfterSentinel = rates.Count;

            // Вторая загрузка с той же датой
            NdsRatesContext.Load(testDate);

            // testDate has no time part, so .Date equals testDate here. The assertion still
            // records that _loadedDate is expected to hold a date only.
            Assert.AreEqual(testDate.Date, GetReducedLoadedDate(),
                "LoadedDate должна обновляться до запрошенной даты.");
            Assert.AreEqual(countAfterSentinel, GetReducedRates().Count,
                "Список ставок не должен перезагружаться при повторном вызове.");
            Assert.IsTrue(GetReducedRates().Contains(sentinel),
                "Кэш должен сохраняться при повторном вызове Load.");
        }

        /// <summary>
        /// Тест 3: Load() с новой датой — кеш ставок НЕ сбрасывается, только обновляется LoadedDate.
        /// </summary>
        [TestMethod]
        public void Load_NewDate_UpdatesLoadedDateButKeepsRates()
        {
            // Uses two consecutive days. Changing the date is expected to move only _loadedDate to
            // date2, while _isLoaded stays true and the list, marker included, is untouched, so
            // rates are not fetched per date.
            var date1 = new DateTime(2024, 6, 1);
            var date2 = new DateTime(2024, 6, 2);

            NdsRatesContext.Load(date1);
            var sentinel = new RateInfo
            {
                ID = Guid.NewGuid(),
                GroupeCode = "0000000000",
                TaxAdvalor = 99m,
                ReducedNdsDocCodes = null,
                HasException = 0
            };
            // Appended after the first Load, so it can only survive if the second Load neither
            // clears nor replaces the list.
            GetReducedRates().Add(sentinel);

            // Загрузка с другой датой
            NdsRatesContext.Load(date2);

            Assert.AreEqual(date2.Date, GetReducedLoadedDate(),
                "LoadedDate должна обновляться при вызове с новой датой.");
            Assert.IsTrue(GetReducedIsLoaded(),
                "_isLoaded должен оставаться true — повторной загрузки из БД нет.");
            Assert.IsTrue(GetReducedRates().Contains(sentinel),
                "Кэш ставок не должен сбрасываться при смене даты.");
        }

        /// <summary>
        /// После Clear() кеш пуст; Load() перезагружает данные.
        /// </summary>
        [TestMethod]
        public void Load_Clear_Load_ReloadsFromDb()
        {
            // Covers the one path that is expected to fetch again: Clear resets _isLoaded and
            // empties the list, and the next Load sets _isLoaded once more.
            var date = new DateTime(2024, 6, 1);

            NdsRatesContext.Load(date);
            Assert.IsTrue(GetReducedIsLoaded(), "После первой загрузки _isLoaded должен быть true.");

            var sentinel = new RateInfo
            {
                ID = Guid.NewGuid(),
                GroupeCode = "0000000000",
                TaxAdvalor = 99m,
                ReducedNdsDocCodes = null,
                HasException = 0
            };
            GetReducedRates().Add(sentinel);

            NdsRatesContext.Clear();

            // GetReducedRates reads the field again, so a count of 0 also holds if Clear replaced
            // the list with a new empty one instead of emptying the old one.
            Assert.IsFalse(GetReducedIsLoaded(), "После Clear _isLoaded должен быть false.");
            Assert.AreEqual(0, GetReducedRates().Count, "После Clear список ставок должен быть пуст.");

            NdsRatesContext.Load(date);

            Assert.IsTrue(GetReducedIsLoaded(), "После повторной загрузки _isLoaded должен снова быть true.");
            // Clear already removed the marker, so this check fails only if Load brings the old
            // entries back. The new fetch itself is shown by _isLoaded returning to true.
            Assert.IsFalse(GetReducedRates().Contains(sentinel),
                "Sentinel не должен присутствовать после перезагрузки из БД.");
        }

        /// <summary>
        /// Тест 4: GetBaseRate(date, tnved) — перегрузка с датой.
        /// Проверяет, что после первой загрузки кэш не сбрасывается при последующих вызовах GetBaseRate с той же датой.
        /// </summary>
        [TestMethod]
        public void GetBaseRate_DateOverload_AfterFirstLoad_DoesNotReloadRates()
        {
            // Same check as the repeated Load test, but through GetBaseRate(date, tnved) on an
            // already loaded cache. The count must stay at N + 1 with the marker in place. The
            // returned rate is discarded; only the effects on the static fields are checked.
            var testDate = new DateTime(2024, 6, 1);

            // Первая загрузка
            NdsRatesContext.Load(testDate);

            var sentinel = new RateInfo
            {
                ID = Guid.NewGuid(),
                GroupeCode = "0000000000",
                TaxAdvalor = 99m,
                ReducedNdsDocCodes = null,
                HasException = 0
            };
            var rates = GetReducedRates();
            rates.Add(sentinel);
            int countAfterSentinel = rates.Count;

            // GetBaseRate с той же датой
            NdsRatesContext.GetBaseRate(testDate, "8359000000");

            Assert.AreEqual(testDate.Date, GetReducedLoadedDate(),
                "LoadedDate должна оставаться актуальной.");
            Assert.AreEqual(countAfterSentinel, GetReducedRates().Count,
                "Перегрузка с датой не должна перезагружать ставки из БД.");
            Assert.IsTrue(GetReducedRates().Contains(sentinel),
                "Кэш должен сохраняться при вызове GetBaseRate с той же датой.");
        }

        /// <summary>
        /// Тест 5: GetBaseRate(date, tnved) — перегрузка с датой при смене даты.
        /// Кэш ставок не сбрасывается, только LoadedDate обновляется.
        /// </summary>
        [TestMethod]
        public void GetBaseRate_DateOverload_NewDate_UpdatesLoadedDateButKeepsRates()
        {
            // GetBaseRate with the next day is expected to move _loadedDate to date2, leave
            // _isLoaded true and keep the marker, matching the Load test for a new date.
            var date1 = new DateTime(2024, 6, 1);
            var date2 = new DateTime(2024, 6, 2);

            NdsRatesContext.Load(date1);

            var sentinel = new RateInfo
            {
                ID = Guid.NewGuid(),
                GroupeCode = "0000000000",
                TaxAdvalor = 99m,
                ReducedNdsDocCodes = null,
                HasException = 0
            };
            GetReducedRates().Add(sentinel);

            // GetBaseRate с новой датой — кэш не перезагружается из БД.
            NdsRatesContext.GetBaseRate(date2, "8359000000");

            Assert.AreEqual(date2.Date, GetReducedLoadedDate(),
                "LoadedDate должна обновляться при вызове с новой датой.");
            Assert.IsTrue(GetReducedIsLoaded(),
                "_isLoaded должен оставаться true.");
            Assert.IsTrue(GetReducedRates().Contains(sentinel),
                "Кэш ставок не должен сбрасываться при смене даты.");
        }

        /// <summary>
        /// AddRate puts a rate into the cache without touching the database. The test expects group
        /// "8359" to cover "8359000000". Once "01101, 01011" is split and trimmed (as the parsing
        /// test below shows), "01101" is one of the listed codes, so a reduced rate is expected.
        /// </summary>
        [TestMethod]
        public void HasReducedRate_WithMatchingTnvedAndDocument_ReturnsTrue()
        {
            NdsRatesContext.AddRate(new RateInfo
            {
                GroupeCode = "8359",
                TaxAdvalor = 5,
                ReducedNdsDocCodes = "01101, 01011",
                HasException = 0
            });

            var result = NdsRatesContext.HasReducedRate(
                "8359000000",
                new[] { "01101" });

            Assert.IsTrue(result, "Должна быть найдена пониженная ставка НДС при совпадении ТНВЭД и кода документа");
        }

        /// <summary>
        /// Same rate as above, but the only document offered, "99999", is not in the rate's list. A
        /// rate that names documents is therefore expected not to apply without one of them.
        /// </summary>
        [TestMethod]
        public void HasReducedRate_WithMatchingTnvedButNoDocument_ReturnsFalse()
        {
            NdsRatesContext.AddRate(new RateInfo
            {
                GroupeCode = "8359",
                TaxAdvalor = 5,
                ReducedNdsDocCodes = "01101, 01011",
                HasException = 0
            });

            var result = NdsRatesContext.HasReducedRate(
                "8359000000",
                new[] { "99999" });

            Assert.IsFalse(result, "Не должна быть найдена пониженная ставка НДС без нужного документа");
        }

        /// <summary>
        /// The document and the TNVED both fit ("8360" begins "8360408844"), so a false result can
        /// only come from HasException = 1.
        /// </summary>
        [TestMethod]
        public void HasReducedRate_WithExceptionCode_ReturnsFalse()
        {
            NdsRatesContext.AddRate(new RateInfo
            {
                GroupeCode = "8360",
                TaxAdvalor = 5,
                ReducedNdsDocCodes = "01101",
                HasException = 1  // Признак исключения
            });

            var result = NdsRatesContext.HasReducedRate(
                "8360408844",
                new[] { "01101" });

            Assert.IsFalse(result, "Не должна быть найдена ставка с признаком исключения");
        }

        /// <summary>
        /// Contrast with the "99999" test: with ReducedNdsDocCodes null, the rate has no document
        /// condition, so an arbitrary document code still gives true.
        /// </summary>
        [TestMethod]
        public void HasReducedRate_WithNoReducedNdsDocCodes_ReturnsTrue()
        {
            NdsRatesContext.AddRate(new RateInfo
            {
                GroupeCode = "8359",
                TaxAdvalor = 5,
                ReducedNdsDocCodes = null,  // Нет требований к документам
                HasException = 0
            });

            var result = NdsRatesContext.HasReducedRate(
                "8359000000",
                new[] { "любой" });

            Assert.IsTrue(result, "Ставка без требований к документам должна быть применима");
        }

        /// <summary>
        /// Only a "%" rate exists and it has no document condition, yet HasReducedRate is expected
        /// not to count it. The "%" group is therefore treated as the base rate, not a reduced one.
        /// </summary>
        [TestMethod]
        public void HasReducedRate_WithBasePercentRateOnly_ReturnsFalse()
        {
            NdsRatesContext.AddRate(new RateInfo
            {
                GroupeCode = "%",
                TaxAdvalor = 12m,
                ReducedNdsDocCodes = null,
                HasException = 0
            });

            var result = NdsRatesContext.HasReducedRate(
                "8359000000",
                Array.Empty<string>());

            Assert.IsFalse(result, "Базовая ставка НДС не должна считаться пониженной в методе HasReducedRate.");
        }

        /// <summary>
        /// Setup cleared the cache, so this Load fetches rates from the database. The counts of "%"
        /// and empty-group entries, and up to ten rates, go to Trace output only and do not affect
        /// the result. The assertions use the probe TNVED "1234567890" with no documents.
        /// </summary>
        [TestMethod]
        public void HasReducedRate_RealDbLoad_LogsReturnedRates_AndPercentBaseIsNotMatchedByGetRates()
        {
            NdsRatesContext.Load(new DateTime(2026, 1, 15));

            var loadedRates = GetReducedRates();
            // Splits the loaded rates into the two base-style forms the tests use: GroupeCode "%"
            // and a null or empty GroupeCode.
            var percentRates = loadedRates.Where(r => r.GroupeCode == "%").ToList();
            var emptyGroupRates = loadedRates.Where(r => string.IsNullOrEmpty(r.GroupeCode)).ToList();

            Trace.WriteLine(
                $"[NDS-REAL] LoadedDate={GetReducedLoadedDate():yyyy-MM-dd}, Total={loadedRates.Count}, Percent={percentRates.Count}, Empty={emptyGroupRates.Count}");
            // Take(10) caps the trace output however many rates the database returns.
            foreach (var rate in loadedRates.Take(10))
            {
                Trace.WriteLine(
                    $"[NDS-REAL] Rate: Group='{rate.GroupeCode}', Tax={rate.TaxAdvalor}, Docs='{rate.ReducedNdsDocCodes}', Begin={rate.BeginDate:yyyy-MM-dd}, End={rate.EndDate:yyyy-MM-dd}, Exception={rate.HasException}");
            }

            // Probe через GetRates — ТНВЭД без пониженной ставки; % не должен подходить
            var matchedRates = NdsRatesContext.GetRates(
                "1234567890",
                Array.Empty<string>());

            // Called with the same arguments as GetRates, so both methods' views of the same cache
            // can be compared below.
            var hasReducedRate = NdsRatesContext.HasReducedRate(
                "1234567890",
                Array.Empty<string>());

            Trace.WriteLine($"[NDS-REAL] Probe TNVED={"1234567890"}, Matched={matchedRates.Count}, HasReducedRate={hasReducedRate}");
            foreach (var rate in matchedRates.Take(10))
            {
                Trace.WriteLine(
                    $"[NDS-REAL] Matched: Group='{rate.GroupeCode}', Tax={rate.TaxAdvalor}, Docs='{rate.ReducedNdsDocCodes}'");
            }

            // A "%" entry must never be returned by GetRates for an ordinary TNVED.
            Assert.IsFalse(
                matchedRates.Any(r => r.GroupeCode == "%"),
                "Ставка с GroupeCode='%' не должна попадать в GetRates для обычного ТНВЭД.");

            // Ties the two methods together: HasReducedRate must be true exactly when GetRates
            // returned at least one entry whose GroupeCode is non-empty and not "%". For example,
            // if GetRates returned only entries with an empty GroupeCode, the left side is false,
            // so HasReducedRate must also be false.
            Assert.AreEqual(
                matchedRates.Any(r => !string.IsNullOrEmpty(r.GroupeCode) && r.GroupeCode != "%"),
                hasReducedRate,
                "HasReducedRate должен отражать наличие только пониженных ставок, а не базовых.");
        }

        /// <summary>
        /// Two rates share group "8359", but each lists a different document. Both documents are
        /// offered, so GetRates is expected to return every matching rate (count 2), not just the
        /// first.
        /// </summary>
        [TestMethod]
        public void GetRates_WithMultipleDocuments_ReturnsAllMatching()
        {
            NdsRatesContext.AddRate(new RateInfo
            {
                GroupeCode = "8359",
                TaxAdvalor = 5,
                ReducedNdsDocCodes = "01101",
                HasException = 0
            });

            NdsRatesContext.AddRate(new RateInfo
            {
                GroupeCode = "8359",
                TaxAdvalor = 8,
                ReducedNdsDocCodes = "02630",
                HasException = 0
            });

            var rates = NdsRatesContext.GetRates(
                "8359000000",
                new[] { "01101", "02630" });

            Assert.AreEqual(2, rates.Count, "Должны быть найдены обе ставки");
        }

        /// <summary>
        /// "1234567890" does not begin with "8359", so the result must be empty even though the
        /// document matches.
        /// </summary>
        [TestMethod]
        public void GetRates_WithNoMatchingTnved_ReturnsEmpty()
        {
            NdsRatesContext.AddRate(new RateInfo
            {
                GroupeCode = "8359",
                TaxAdvalor = 5,
                ReducedNdsDocCodes = "01101",
                HasException = 0
            });

            var rates = NdsRatesContext.GetRates(
                "1234567890",
                new[] { "01101" });

            Assert.AreEqual(0, rates.Count, "При несовпадении ТНВЭД не должно быть ставок");
        }

        /// <summary>
        /// An empty TNVED must give an empty result rather than matching every group.
        /// </summary>
        [TestMethod]
        public void GetRates_WithEmptyTnved_ReturnsEmpty()
        {
            NdsRatesContext.AddRate(new RateInfo
            {
                GroupeCode = "8359",
                TaxAdvalor = 5,
                ReducedNdsDocCodes = "01101",
                HasException = 0
            });

            var rates = NdsRatesContext.GetRates(
                "",
                new[] { "01101" });

            Assert.AreEqual(0, rates.Count, "При пустом ТНВЭД не должно быть ставок");
        }

        /// <summary>
        /// A null TNVED is expected to give an empty list, not an exception.
        /// </summary>
        [TestMethod]
        public void GetRates_WithNullTnved_ReturnsEmpty()
        {
            NdsRatesContext.AddRate(new RateInfo
            {
                GroupeCode = "8359",
                TaxAdvalor = 5,
                ReducedNdsDocCodes = "01101",
                HasException = 0
            });

            var rates = NdsRatesContext.GetRates(
                null,
                new[] { "01101" });

            Assert.AreEqual(0, rates.Count, "При null ТНВЭД не должно быть ставок");
        }

        /// <summary>
        /// Fixes the parsing rule the HasReducedRate tests depend on: split on commas, trim, keep
        /// the order. "01101, 01011,02630, 03301" yields "01101", "01011", "02630", "03301". The
        /// mixed spacing checks that a comma with or without a following space gives the same
        /// result.
        /// </summary>
        [TestMethod]
        public void ReducedNdsDocCodesList_ParsesCodesCorrectly()
        {
            var ndsRate = new RateInfo
            {
                ReducedNdsDocCodes = "01101, 01011,02630, 03301"
            };

            var codes = ndsRate.ReducedNdsDocCodesList;

            Assert.AreEqual(4, codes.Length, "Должно быть 4 кода документа");
            Assert.AreEqual("01101", codes[0]);
            Assert.AreEqual("01011", codes[1]);
            Assert.AreEqual("02630", codes[2]);
            Assert.AreEqual("03301", codes[3]);
        }

        /// <summary>
        /// An empty string yields a zero-length array rather than one empty code, so callers can
        /// check Length without testing for null.
        /// </summary>
        [TestMethod]
        public void ReducedNdsDocCodesList_WithEmptyCodes_ReturnsEmptyArray()
        {
            var ndsRate = new RateInfo
            {
                ReducedNdsDocCodes = ""
            };

            var codes = ndsRate.ReducedNdsDocCodesList;

            Assert.AreEqual(0, codes.Length, "При пустой строке должен быть пустой массив");
        }

        /// <summary>
        /// Null is handled the same way as the empty string.
        /// </summary>
        [TestMethod]
        public void ReducedNdsDocCodesList_WithNullCodes_ReturnsEmptyArray()
        {
            var ndsRate = new RateInfo
            {
                ReducedNdsDocCodes = null
            };

            var codes = ndsRate.ReducedNdsDocCodesList;

            Assert.AreEqual(0, codes.Length, "При null должен быть пустой массив");
        }

        /// <summary>
        /// Drives eG44_.TryCalcNDSRates through reflection. The date falls before
        /// NdsRateChangeDate, so ReducedNdsRatesScope adds a base rate of 12 next to the reduced 5
        /// for "8359" with document "01101". SelectedNDS starts at 12, so only the reduced rate can
        /// produce a change.
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void TryCalcNdsRates_AutoCalcTrue_UsesReducedRateFromDocuments()
        {
            var date = new DateTime(2024, 1, 15);
            var goody = CreateGoody(date, "8359000000", "01101");
            goody.SelectedNDS = 12m;
            ((GTD)goody.MainObject).AutoCalcG47 = true;

            // Scopes nest and are disposed in reverse order: the chooser, then the cached rates,
            // then the G47 settings are restored. The chooser returns the rate of 5 when it is
            // offered and otherwise the first rate, so the result does not depend on the order of
            // the offered list.
            using (new G47SettingsScope(autoCalc: true, useCustomNds: false, nds: 0m, isNds8: false))
            using (new ReducedNdsRatesScope(date, "8359", 5m, "01101"))
            using (new SelectRatesScope((type, num, tnved, rates) =>
                rates.FirstOrDefault(r => r.TaxAdvalor == 5m) ?? rates.First()))
            {
                // No constructor runs, so every field of the window keeps its default value.
                // TryCalcNDSRates gets all its data from goody and from the global settings and
                // scopes.
                var window = CreateUninitialized<eG44_>();
                InvokePrivate(window, "TryCalcNDSRates", goody);

                Assert.AreEqual(5m, goody.SelectedNDS, "Reduced NDS rate should apply based on documents.");
                // Besides SelectedNDS, the g47 list must hold an NDS line carrying the same rate.
                Assert.IsTrue(goody.g47.List.Any(item =>
                    item.PaymentType == PaymentType.NDS &&
                    item.Rate == 5m), "G47 should contain an NDS line with the reduced rate.");
            }
        }

        /// <summary>
        /// AutoCalc is off both in the G47 settings and on the GTD. UseCustomNDS with 5 would
        /// change the rate if a recalculation ran, so an unchanged 12 shows it was skipped.
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void TryCalcNdsRates_AutoCalcFalse_DoesNotChangeSelectedNds()
        {
            var goody = CreateGoody(DateTime.Today, "9999999999", "99999");
            goody.SelectedNDS = 12m;
            ((GTD)goody.MainObject).AutoCalcG47 = false;

            using (new G47SettingsScope(autoCalc: false, useCustomNds: true, nds: 5m, isNds8: false))
            {
                var window = CreateUninitialized<eG44_>();
                InvokePrivate(window, "TryCalcNDSRates", goody);

                Assert.AreEqual(12m, goody.SelectedNDS, "AutoCalc=false should not trigger NDS recalculation.");
            }
        }

        /// <summary>
        /// The date is on or after NdsRateChangeDate, so the scope's base rate is 16. The first
        /// call applies the reduced 5. Clearing g44 removes document "01101", and the second call
        /// is expected to fall back to the base 16 in both SelectedNDS and g47.
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void TryCalcNdsRates_RemovedDocument_RevertsToDefault()
        {
            var date = new DateTime(2026, 2, 1);
            var goody = CreateGoody(date, "8359000000", "01101");
            goody.SelectedNDS = 12m;
            ((GTD)goody.MainObject).AutoCalcG47 = true;

            using (new G47SettingsScope(autoCalc: true, useCustomNds: false, nds: 0m, isNds8: false))
            using (new ReducedNdsRatesScope(date, "8359", 5m, "01101"))
            using (new SelectRatesScope((type, num, tnved, rates) =>
                rates.FirstOrDefault(r => r.TaxAdvalor == 5m) ?? rates.First()))
            {
                var window = CreateUninitialized<eG44_>();
                InvokePrivate(window, "TryCalcNDSRates", goody);
                Assert.AreEqual(5m, goody.SelectedNDS, "Reduced rate should apply before removal.");

                // Only the documents are removed; the TNVED and the settings stay as they were, so
                // the change of rate comes from the missing document alone.
                goody.g44.List.Clear();
                InvokePrivate(window, "TryCalcNDSRates", goody);

                Assert.AreEqual(16m, goody.SelectedNDS, "Default NDS should apply after reduced document removal.");
                Assert.IsTrue(goody.g47.List.Any(item =>
                    item.PaymentType == PaymentType.NDS &&
                    item.Rate == 16m), "G47 should contain an NDS line with the default rate.");
            }
        }

        /// <summary>
        /// There is no ReducedNdsRatesScope here, so the cache is as Setup left it after Clear.
        /// With UseCustomNDS on, NDS 10 and no reduced rate found, the expected result is the
        /// custom 10.
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void TryCalcNdsRates_UseCustomNds_NoReducedRates_UsesCustomDefault()
        {
            var goody = CreateGoody(new DateTime(2026, 1, 10), "9999999999");
            ((GTD)goody.MainObject).AutoCalcG47 = true;

            using (new G47SettingsScope(autoCalc: true, useCustomNds: true, nds: 10m, isNds8: false))
            {
                var window = CreateUninitialized<eG44_>();
                InvokePrivate(window, "TryCalcNDSRates", goody);

                Assert.AreEqual(10m, goody.SelectedNDS, "Custom NDS should be used when reduced rates are absent.");
            }
        }

        /// <summary>
        /// With a reduced rate present and UseCustomNDS on, the chooser is expected to be called
        /// with the custom 10 among its options, and its pick of 5 is expected to be applied.
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void TryCalcNdsRates_UseCustomNds_WithReducedRates_UsesChooser()
        {
            var date = new DateTime(2026, 1, 10);
            var goody = CreateGoody(date, "8359000000", "01101");
            var chooserCalled = false;
            ((GTD)goody.MainObject).AutoCalcG47 = true;

            using (new G47SettingsScope(autoCalc: true, useCustomNds: true, nds: 10m, isNds8: false))
            using (new ReducedNdsRatesScope(date, "8359", 5m, "01101"))
            using (new SelectRatesScope((type, num, tnved, rates) =>
            {
                // An assertion failing here throws inside TryCalcNDSRates, so it reaches the test
                // wrapped in the TargetInvocationException from the reflection call, not as a
                // plain assertion failure.
                chooserCalled = true;
                Assert.IsTrue(rates.Any(r => r.TaxAdvalor == 10m), "Custom default rate should be offered.");
                return rates.First(r => r.TaxAdvalor == 5m);
            }))
            {
                var window = CreateUninitialized<eG44_>();
                InvokePrivate(window, "TryCalcNDSRates", goody);

                Assert.IsTrue(chooserCalled, "ChooseRate should be invoked for reduced rates.");
                Assert.AreEqual(5m, goody.SelectedNDS, "Chosen reduced rate should apply.");
            }
        }

        /// <summary>
        /// Calls MainWindow.CopyGraphsToListofKDT with AutoCalc on and a custom NDS of 7.
        /// "9999999999" has no reduced rate in the emptied cache, so 7 is the only value the
        /// recalculation can produce, and the starting 12 tells the two apart. MessageBoxSuppressor
        /// answers any message box with OK during the call.
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void CopyGraphsToListofKdt_AutoCalcTrue_RecalculatesNds()
        {
            var goody = CreateGoody(DateTime.Today, "9999999999");
            goody.SelectedNDS = 12m;
            var gtd = (GTD)goody.MainObject;
            gtd.Resolution = 2;
            gtd.AutoCalcG47 = true;

            var sourceG44 = new G44(goody);
            sourceG44.List.Add(new G44_Data(goody) { DocumentCode = "99999" });

            using (new MessageBoxSuppressor(MessageBoxSuppressor.DialogButton.OK))
            using (new G47SettingsScope(autoCalc: true, useCustomNds: true, nds: 7m, isNds8: false))
            {
                var window = CreateUninitialized<MainWindow>();
                // The window was built without a constructor, so fData is assigned by hand to the
                // GTD that owns goody.
                SetPrivateField(window, "fData", gtd);

                // Sixteen positional arguments that must match the private signature in count and
                // order; a mismatch makes reflection throw before the method runs. The fifteenth
                // is true here and false in the AutoCalc = false test.
                InvokePrivate(window, "CopyGraphsToListofKDT",
                    goody,
                    goody.g40,
                    sourceG44,
                    goody.g32_2,
                    goody.g31.Containers,
                    goody.g43,
                    goody.g31.GoodsItemDeliveryTerms2,
                    goody.g37,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    true,
                    false);

                Assert.AreEqual(7m, goody.SelectedNDS, "AutoCalc=true should recalculate NDS.");
                Assert.IsTrue(goody.g47.List.Any(item =>
                    item.PaymentType == PaymentType.NDS &&
                    item.Rate == 7m), "G47 should contain an NDS line with the recalculated rate.");
            }
        }

        /// <summary>
        /// Mirror of the test above with AutoCalc off in the settings and on the GTD. Resolution is
        /// left at whatever LoadDefaultsGTD set. SelectedNDS must stay 12 even though the custom
        /// NDS is 7.
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void CopyGraphsToListofKdt_AutoCalcFalse_SkipsNdsRecalc()
        {
            var goody = CreateGoody(DateTime.Today, "9999999999");
            goody.SelectedNDS = 12m;
            var gtd = (GTD)goody.MainObject;
            gtd.AutoCalcG47 = false;

            var sourceG44 = new G44(goody);
            sourceG44.List.Add(new G44_Data(goody) { DocumentCode = "99999" });

            using (new G47SettingsScope(autoCalc: false, useCustomNds: true, nds: 7m, isNds8: false))
            {
                var window = CreateUninitialized<MainWindow>();
                SetPrivateField(window, "fData", gtd);

                InvokePrivate(window, "CopyGraphsToListofKDT",
                    goody,
                    goody.g40,
                    sourceG44,
                    goody.g32_2,
                    goody.g31.Containers,
                    goody.g43,
                    goody.g31.GoodsItemDeliveryTerms2,
                    goody.g37,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false);

                Assert.AreEqual(12m, goody.SelectedNDS, "AutoCalc=false should not trigger NDS recalculation.");
            }
        }

        /// <summary>
        /// The target g44 starts empty and the source holds one document with CountryCode "AU".
        /// After copying with Resolution 2, exactly one document with that country is expected. The
        /// ninth argument is true here, unlike in the tests that follow.
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void CopyGraphsToListofKdt_CopiesG44CountryCode()
        {
            var goody = CreateGoody(DateTime.Today, "9999999999");
            ((GTD)goody.MainObject).Resolution = 2;
            goody.g44.List.Clear();

            var sourceG44 = new G44(goody);
            // Fields are set between IsLoaded = false and IsLoaded = true, the same bracketing
            // CreateGoody uses for every object it fills.
            var sourceDocument = new G44_Data(goody) { IsLoaded = false };
            sourceDocument.DocumentCode = "01041";
            sourceDocument.DocumentNum = "DOC-COUNTRY";
            sourceDocument.DocumentDate = new DateTime(2026, 3, 1);
            sourceDocument.CountryCode = "AU";
            sourceDocument.IsLoaded = true;
            sourceG44.List.Add(sourceDocument);

            var window = CreateUninitialized<MainWindow>();
            InvokePrivate(window, "CopyGraphsToListofKDT",
                goody,
                goody.g40,
                sourceG44,
                goody.g32_2,
                goody.g31.Containers,
                goody.g43,
                goody.g31.GoodsItemDeliveryTerms2,
                goody.g37,
                true,
                false,
                false,
                false,
                false,
                false,
                true,
                false);

            Assert.AreEqual(1, goody.g44.List.Count, "Ожидалась одна запись в гр.44 после копирования.");
            Assert.AreEqual("AU", goody.g44.List[0].CountryCode,
                "Код страны выдачи документа должен копироваться в гр.44.");
        }

        /// <summary>
        /// The target and source documents share code, number and date and differ only in
        /// CountryCode. With Resolution 2, the copy is expected to merge into the existing entry
        /// (the count stays 1) and take the source's "AU" over "KZ".
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void CopyGraphsToListofKdt_Resolution2_ExistingDocument_UpdatesCountryCode()
        {
            var goody = CreateGoody(DateTime.Today, "9999999999");
            ((GTD)goody.MainObject).Resolution = 2;
            goody.g44.List.Clear();

            var existingDocument = new G44_Data(goody) { IsLoaded = false };
            existingDocument.DocumentCode = "01041";
            existingDocument.DocumentNum = "DOC-COUNTRY";
            existingDocument.DocumentDate = new DateTime(2026, 3, 1);
            existingDocument.CountryCode = "KZ";
            existingDocument.IsLoaded = true;
            goody.g44.List.Add(existingDocument);

            var sourceG44 = new G44(goody);
            var sourceDocument = new G44_Data(goody) { IsLoaded = false };
            sourceDocument.DocumentCode = "01041";
            sourceDocument.DocumentNum = "DOC-COUNTRY";
            sourceDocument.DocumentDate = new DateTime(2026, 3, 1);
            sourceDocument.CountryCode = "AU";
            sourceDocument.IsLoaded = true;
            sourceG44.List.Add(sourceDocument);

            var window = CreateUninitialized<MainWindow>();
            InvokePrivate(window, "CopyGraphsToListofKDT",
                goody,
                goody.g40,
                sourceG44,
                goody.g32_2,
                goody.g31.Containers,
                goody.g43,
                goody.g31.GoodsItemDeliveryTerms2,
                goody.g37,
                false,
                false,
                false,
                false,
                false,
                false,
                true,
                false);

            Assert.AreEqual(1, goody.g44.List.Count, "При совпадении документа не должна добавляться дубликатная запись.");
            Assert.AreEqual("AU", goody.g44.List[0].CountryCode,
                "CountryCode существующего документа должен обновляться из источника.");
        }

        /// <summary>
        /// Same data as the Resolution 2 test, but with Resolution 1 the merge is expected to keep
        /// the existing "KZ". Only the Resolution value differs between the two tests.
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void CopyGraphsToListofKdt_Resolution1_ExistingDocument_KeepsCountryCode()
        {
            var goody = CreateGoody(DateTime.Today, "9999999999");
            ((GTD)goody.MainObject).Resolution = 1;
            goody.g44.List.Clear();

            var existingDocument = new G44_Data(goody) { IsLoaded = false };
            existingDocument.DocumentCode = "01041";
            existingDocument.DocumentNum = "DOC-COUNTRY";
            existingDocument.DocumentDate = new DateTime(2026, 3, 1);
            existingDocument.CountryCode = "KZ";
            existingDocument.IsLoaded = true;
            goody.g44.List.Add(existingDocument);

            var sourceG44 = new G44(goody);
            var sourceDocument = new G44_Data(goody) { IsLoaded = false };
            sourceDocument.DocumentCode = "01041";
            sourceDocument.DocumentNum = "DOC-COUNTRY";
            sourceDocument.DocumentDate = new DateTime(2026, 3, 1);
            sourceDocument.CountryCode = "AU";
            sourceDocument.IsLoaded = true;
            sourceG44.List.Add(sourceDocument);

            var window = CreateUninitialized<MainWindow>();
            InvokePrivate(window, "CopyGraphsToListofKDT",
                goody,
                goody.g40,
                sourceG44,
                goody.g32_2,
                goody.g31.Containers,
                goody.g43,
                goody.g31.GoodsItemDeliveryTerms2,
                goody.g37,
                false,
                false,
                false,
                false,
                false,
                false,
                true,
                false);

            Assert.AreEqual(1, goody.g44.List.Count, "При совпадении документа не должна добавляться дубликатная запись.");
            Assert.AreEqual("KZ", goody.g44.List[0].CountryCode,
                "Для Resolution1 код страны существующего документа должен оставаться без изменений.");
        }

        /// <summary>
        /// Resolution 0 is expected to be rejected with InvalidOperationException.
        /// MethodInfo.Invoke wraps exceptions thrown by the target in TargetInvocationException, so
        /// the outer type is asserted and the real one is checked through InnerException.
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void CopyGraphsToListofKdt_UnsupportedResolution_Throws()
        {
            var goody = CreateGoody(DateTime.Today, "9999999999");
            ((GTD)goody.MainObject).Resolution = 0;
            var sourceG44 = new G44(goody);
            var sourceDocument = new G44_Data(goody) { IsLoaded = false };
            sourceDocument.DocumentCode = "01041";
            sourceDocument.DocumentNum = "DOC-COUNTRY";
            sourceDocument.DocumentDate = new DateTime(2026, 3, 1);
            sourceDocument.CountryCode = "AU";
            sourceDocument.IsLoaded = true;
            sourceG44.List.Add(sourceDocument);

            var window = CreateUninitialized<MainWindow>();
            var ex = Assert.ThrowsException<TargetInvocationException>(() =>
            {
                InvokePrivate(window, "CopyGraphsToListofKDT",
                    goody,
                    goody.g40,
                    sourceG44,
                    goody.g32_2,
                    goody.g31.Containers,
                    goody.g43,
                    goody.g31.GoodsItemDeliveryTerms2,
                    goody.g37,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    true,
                    false);
            });

            Assert.IsInstanceOfType(ex.InnerException, typeof(InvalidOperationException));
            // Matches on a substring of the message, so extra text around it does not break the
            // test.
            StringAssert.Contains(ex.InnerException.Message, "Неподдерживаемое постановление ДТ");
        }

        /// <summary>
        /// Calls the static MainWindow.TryMergeG44Document directly. The third argument, true,
        /// selects the mode the test name calls full copy. Even with identical code, number and
        /// date, and with Resolution1 (which keeps the country when merging), a second entry is
        /// expected, leaving one "KZ" and one "AU".
        /// </summary>
        [TestMethod, TestCategory("Ui")]
        public void TryMergeG44Document_FullCopyMode_AddsDuplicate()
        {
            var goody = CreateGoody(DateTime.Today, "9999999999");
            goody.g44.List.Clear();

            var existingDocument = new G44_Data(goody) { IsLoaded = false };
            existingDocument.DocumentCode = "01041";
            existingDocument.DocumentNum = "DOC-COUNTRY";
            existingDocument.DocumentDate = new DateTime(2026, 3, 1);
            existingDocument.CountryCode = "KZ";
            existingDocument.IsLoaded = true;
            goody.g44.List.Add(existingDocument);

            var sourceDocument = new G44_Data(goody) { IsLoaded = false };
            sourceDocument.DocumentCode = "01041";
            sourceDocument.DocumentNum = "DOC-COUNTRY";
            sourceDocument.DocumentDate = new DateTime(2026, 3, 1);
            sourceDocument.CountryCode = "AU";
            sourceDocument.IsLoaded = true;

            var merged = InvokePrivateStatic<bool>(typeof(MainWindow), "TryMergeG44Document",
                goody, sourceDocument, true, DtResolution.Resolution1);

            Assert.IsTrue(merged, "В режиме полного копирования должна добавляться новая запись.");
            Assert.AreEqual(2, goody.g44.List.Count, "Ожидались две записи документа после полного копирования.");
            Assert.AreEqual(1, goody.g44.List.Count(d => d.CountryCode == "KZ"),
                "Исходный код страны должен оставаться в первой записи.");
            Assert.AreEqual(1, goody.g44.List.Count(d => d.CountryCode == "AU"),
                "Скопированный документ должен добавиться с новым кодом страны.");
        }

        /// <summary>
        /// Полный поток копирования графов: <c>CopyGraphs</c> через диалог <c>CopyGraphWindow</c>
        /// для ГТД с несколькими товарными позициями. Пониженная ставка НДС должна
        /// применяться к каждой позиции, в которую скопированы графы.
        /// </summary>
        [STATestMethod, TestCategory("Ui")]
        public void CopyGraphs_CopyAll_RecalculatesNdsForMultipleGoods()
        {
            // Runs the full flow with a real WPF window, hence the STA test attribute. An
            // Application with the needed resource dictionaries must exist before MainWindow is
            // constructed.
            EnsureWpfApplicationAndResources();
            // Switches the global message box suppressor to non-aggressive mode for this test; the
            // scope's Dispose installs an aggressive one again.
            using (new GlobalMessageBoxSuppressorModeScope(false))
            {
                var date = new DateTime(2026, 1, 15);
                // Creates three goods, all with TNVED "3920731000". Only the first gets document
                // "10051", which the scope's reduced rate for "3920" requires.
                var gtd = CreateGtdWithGoodys(count: 3, date: date, "3920731000", "10051");
                gtd.Resolution = 2;
                gtd.AutoCalcG47 = true;

                // The chooser uses First, so it throws if 5 is not among the offered rates.
                // DialogCloser waits for the CopyGraphWindow dialog, runs ConfigureCopyGraphWindow
                // and closes the dialog with DialogResult = true.
                using (new G47SettingsScope(autoCalc: true, useCustomNds: false, nds: 0m, isNds8: false))
                using (new ReducedNdsRatesScope(date, "3920", 5m, "10051"))
                using (new SelectRatesScope((type, num, tnved, rates) =>
                    rates.First(r => r.TaxAdvalor == 5m)))
                using (new DialogCloser<CopyGraphWindow>(timeout: TimeSpan.FromSeconds(5), beforeClose: ConfigureCopyGraphWindow))
                {
                    var mainWindow = new MainWindow("");
                    // Registered as the application's main window and shown before CopyGraphs is
                    // invoked. The Close in the finally block runs even when the call throws.
                    Application.Current.MainWindow = mainWindow;
                    mainWindow.Show();
                    try
                    {
                        SetPrivateField(mainWindow, "fData", gtd);
                        InvokePrivate(mainWindow, "CopyGraphs", gtd, "GTD");
                    }
                    finally
                    {
                        mainWindow.Close();
                    }

                    // Starts at index 1 because those goods had no documents, so a rate of 5 on
                    // them can only come from the copied g44 documents followed by recalculation.
                    for (var i = 1; i < gtd.Goodys.Count; i++)
                    {
                        var secondGoody = gtd.Goodys[i];
                        Assert.AreEqual(5m, secondGoody.SelectedNDS,
                            $"Goody #{i + 1} should be recalculated.");
                        Assert.IsTrue(secondGoody.g47.List.Any(item =>
                            item.PaymentType == PaymentType.NDS &&
                            item.Rate == 5m),
                            $"Goody #{i + 1} should have NDS line with reduced rate.");
                    }
                }
            }
        }

        /// <summary>
        /// Builds a single good in a fresh default GTD. It uses Goodys[0] from LoadDefaultsGTD,
        /// sets the TNVED and replaces g44 with one document per code, each with only DocumentCode
        /// set. A null documentCodes array is treated as empty, so a good with no documents can
        /// also be built.
        /// </summary>
        private static GTDGoody CreateGoody(DateTime date, string tnved, params string[] documentCodes)
        {
            var gtd = new GTD(null);
            gtd.LoadDefaultsGTD();
            gtd.IsLoaded = false;
            // The NDS tests pass the same date to ReducedNdsRatesScope, so the scope's base rate
            // matches the GTD's DateCalculate.
            gtd.DateCalculate = date;
            gtd.IsLoaded = true;

            var goody = gtd.Goodys[0];
            // Each object is filled while its IsLoaded is false and set back to true afterwards;
            // the GTD, the good and g44 are each bracketed this way.
            goody.IsLoaded = false;
            goody.g33 = tnved;

            goody.g44.IsLoaded = false;
            goody.g44.List.Clear();
            foreach (var code in documentCodes ?? Array.Empty<string>())
            {
                var doc = new G44_Data(goody) { IsLoaded = false };
                doc.DocumentCode = code;
                doc.IsLoaded = true;
                goody.g44.List.Add(doc);
            }
            goody.g44.IsLoaded = true;
            goody.IsLoaded = true;

            return goody;
        }

        /// <summary>
        /// Создаёт ГТД с заданным числом товарных позиций. Первая позиция берётся из
        /// <c>LoadDefaultsGTD</c> и получает заданные документы гр.44, остальные
        /// добавляются в <c>Goodys</c> с тем же ТНВЭД без документов.
        /// </summary>
        private static GTD CreateGtdWithGoodys(int count, DateTime date, string tnved, params string[] documentCodes)
        {
            // Rejects zero or negative counts, because the first good must always exist and carry
            // the documents.
            if (count < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            var gtd = new GTD(null);
            gtd.LoadDefaultsGTD();
            gtd.IsLoaded = false;
            gtd.DateCalculate = date;

            var firstGoody = gtd.Goodys[0];
            firstGoody.IsLoaded = false;
            firstGoody.g33 = tnved;
            firstGoody.SelectedNDS = 12m;

            firstGoody.g44.IsLoaded = false;
            firstGoody.g44.List.Clear();
            foreach (var code in documentCodes ?? Array.Empty<string>())
            {
                var doc = new G44_Data(firstGoody) { IsLoaded = false };
                doc.DocumentCode = code;
                doc.IsLoaded = true;
                firstGoody.g44.List.Add(doc);
            }
            firstGoody.g44.IsLoaded = true;
            firstGoody.IsLoaded = true;

            // Starts from the goods LoadDefaultsGTD already created. For example, if the defaults
            // hold one good and count is 3, the loop runs for i = 1 and 2 and adds two goods; if
            // the defaults already hold count goods or more, nothing is added. Added goods share
            // the TNVED and the starting 12 but get no documents.
            for (var i = gtd.Goodys.Count; i < count; i++)
            {
                var goody = new GTDGoody(gtd) { IsLoaded = false };
                goody.g33 = tnved;
                goody.SelectedNDS = 12m;
                goody.g44.IsLoaded = true;
                goody.IsLoaded = true;
                gtd.Goodys.Add(goody);
            }

            // Set last, after every good has been added, matching the bracketing in CreateGoody.
            gtd.IsLoaded = true;
            return gtd;
        }

        /// <summary>
        /// FormatterServices.GetUninitializedObject allocates the object without running any
        /// constructor or field initializer. A window is therefore obtained without loading its
        /// XAML, and every field stays null or zero until SetPrivateField sets it.
        /// </summary>
        private static T CreateUninitialized<T>() where T : class
        {
            return (T)FormatterServices.GetUninitializedObject(typeof(T));
        }

        /// <summary>
        /// Looks the method up among non-public instance members of the compile-time type T, not
        /// target.GetType(). Exceptions thrown by the method arrive wrapped in
        /// TargetInvocationException, and an overloaded name makes GetMethod throw
        /// AmbiguousMatchException.
        /// </summary>
        private static void InvokePrivate<T>(T target, string methodName, params object[] args)
        {
            var method = typeof(T).GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.IsNotNull(method, $"Method {methodName} not found in {typeof(T).Name}.");
            method.Invoke(target, args);
        }

        /// <summary>
        /// Static counterpart of InvokePrivate. The boxed return value is cast to TResult, so for
        /// value types TResult must match the method's return type exactly.
        /// </summary>
        private static TResult InvokePrivateStatic<TResult>(Type type, string methodName, params object[] args)
        {
            var method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic);
            Assert.IsNotNull(method, $"Static method {methodName} not found in {type.Name}.");
            return (TResult)method.Invoke(null, args);
        }

        /// <summary>
        /// Sets a non-public instance field declared on T. Used to give uninitialized windows the
        /// state their methods read.
        /// </summary>
        private static void SetPrivateField<T>(T target, string fieldName, object value)
        {
            var field = typeof(T).GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.IsNotNull(field, $"Field {fieldName} not found in {typeof(T).Name}.");
            field.SetValue(target, value);
        }

        /// <summary>
        /// Runs as DialogCloser's hook just before the dialog closes. Of the four boxes, it leaves
        /// chkG44 as the only ticked one; the CopyGraphs test relies on this to copy document data
        /// without clearing first.
        /// </summary>
        private static void ConfigureCopyGraphWindow(CopyGraphWindow window)
        {
            SetHasReducedRateEditValue(window, "chkG44", true);
            SetHasReducedRateEditValue(window, "chkG40", false);
            SetHasReducedRateEditValue(window, "chkG37", false);
            SetHasReducedRateEditValue(window, "chkClearBeforeCopy", false);
        }

        /// <summary>
        /// Sets IsChecked on a named field of the window by reflection, searching public and
        /// non-public instance fields. If any piece is missing (the field, its value, or a writable
        /// IsChecked property), it returns quietly. A renamed checkbox therefore keeps its default
        /// state, and the test fails later at its assertions, not here.
        /// </summary>
        private static void SetHasReducedRateEditValue(object target, string fieldName, bool value)
        {
            var field = target.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field is null)
            {
                return;
            }

            var editor = field.GetValue(target);
            if (editor is null)
            {
                return;
            }

            var property = editor.GetType().GetProperty("IsChecked", BindingFlags.Instance | BindingFlags.Public);
            if (property is null || !property.CanWrite)
            {
                return;
            }

            property.SetValue(editor, value);
        }

        /// <summary>
        /// Merges three resource dictionaries from the Broker and CommonLib assemblies into the
        /// application; MainWindow and its dialogs are constructed only after this.
        /// </summary>
        private static void EnsureWpfResources(Application app)
        {
            AddDictionaryIfMissing(app, "pack://application:,,,/Broker;component/Dictionary1.xaml");
            AddDictionaryIfMissing(app, "pack://application:,,,/CommonLib;component/Controls/Themes/Generic.xaml");
            AddDictionaryIfMissing(app, "pack://application:,,,/Broker;component/FLKStyles.xaml");
        }

        /// <summary>
        /// Reuses the running Application if one exists, because WPF allows only one per AppDomain.
        /// OnExplicitShutdown keeps the application alive when the test closes its last window,
        /// which the default OnLastWindowClose mode would not.
        /// </summary>
        private static void EnsureWpfApplicationAndResources()
        {
            var app = Application.Current;
            if (app == null)
            {
                app = new Application();
                app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }

            EnsureWpfResources(app);
        }

        /// <summary>
        /// Compares by Source URI and ignores dictionaries without a Source, so repeated calls
        /// across tests do not stack duplicates.
        /// </summary>
        private static void AddDictionaryIfMissing(Application app, string uri)
        {
            var source = new Uri(uri, UriKind.Absolute);
            if (app.Resources.MergedDictionaries.Any(d => d.Source != null && d.Source.Equals(source)))
            {
                return;
            }

            app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = source });
        }

        /// <summary>
        /// Opens the repository connection with the shared connection string and inserts a user
        /// with the given id. The login is derived from the name: "Legacy Test User" becomes
        /// "legacy_test_user". The id is recorded only after CreatUser returns, so a failed insert
        /// leaves nothing for cleanup to delete.
        /// </summary>
        private void CreateTestUserInDb(Guid guid)
        {
            if (!Repository.InitConnection(MSSQLUtils.ConnectionString))
            {
                throw new Exception("Failed to initialize Repository connection");
            }

            var name = "Legacy Test User";
            Repository.CreatUser(new User
            {
                Id = guid,
                Name = name,
                Login = name.ToLower().Replace(" ", "_"),
                Isblocked = false,
                Role = 1,
                IsRemote = false
            });

            _createdUserIds.Add(guid);
        }

        /// <summary>
        /// Тест 6: Проверяет, что кэш не перезагружается при множественных вызовах Load с одной и той же датой.
        /// </summary>
        [TestMethod]
        public void Load_ExactSameDate_SubsequentCallsDoNotReloadDb()
        {
            // Makes three more Load calls on the same date after the marker is added. The count
            // and the marker are expected to survive each of them, as in the single repeat test.
            var date = new DateTime(2024, 6, 1);

            NdsRatesContext.Load(date);
            Assert.IsTrue(GetReducedIsLoaded(), "После первой загрузки _isLoaded должен быть true.");

            // Добавляем sentinel (имитируем данные из БД)
            var sentinel = new RateInfo
            {
                ID = Guid.NewGuid(),
                GroupeCode = "0000000000",
                TaxAdvalor = 99m,
                HasException = 0
            };
            GetReducedRates().Add(sentinel);
            var countAfterSentinel = GetReducedRates().Count;

            // Повторные вызовы с той же датой
            NdsRatesContext.Load(date);
            NdsRatesContext.Load(date);
            NdsRatesContext.Load(date);

            Assert.IsTrue(GetReducedIsLoaded(),
                "_isLoaded должен оставаться true.");
            Assert.AreEqual(countAfterSentinel, GetReducedRates().Count,
                "Кэш не должен меняться при повторных Load с той же датой.");
            Assert.IsTrue(GetReducedRates().Contains(sentinel),
                "Sentinel должен сохраняться в кэше.");
        }

        /// <summary>
        /// Тест 7: Повторный прогон Load по тем же датам НЕ перезагружает из БД.
        /// </summary>
        [TestMethod]
        public void Load_RepeatDates_DoesNotReloadFromDb()
        {
            // Loads three different dates twice in the same order. After the first pass the cache
            // is loaded; the second pass changes the date on every call but is expected to leave
            // the marker in place.
            var date1 = new DateTime(2025, 1, 15);
            var date2 = new DateTime(2025, 3, 10);
            var date3 = new DateTime(2025, 6, 1);

            // Первый прогон
            NdsRatesContext.Load(date1);
            NdsRatesContext.Load(date2);
            NdsRatesContext.Load(date3);

            Assert.IsTrue(GetReducedIsLoaded(), "После первого прогона _isLoaded должен быть true.");

            var sentinel = new RateInfo
            {
                ID = Guid.NewGuid(),
                GroupeCode = "0000000000",
                TaxAdvalor = 99m,
                HasException = 0
            };
            GetReducedRates().Add(sentinel);

            // Второй прогон — та же последовательность дат
            NdsRatesContext.Load(date1);
            NdsRatesContext.Load(date2);
            NdsRatesContext.Load(date3);

            Assert.IsTrue(GetReducedRates().Contains(sentinel),
                "Второй прогон по тем же датам не должен сбрасывать кэш.");
        }

        /// <summary>
        /// Тест 8: Разные даты используют общий кэш (данные загружены один раз).
        /// </summary>
        [TestMethod]
        public void Load_DifferentDates_AllUseSharedCache()
        {
            // Two dates a month apart: the second Load is expected to keep the marker and
            // _isLoaded while moving _loadedDate to date2.
            var date1 = new DateTime(2025, 3, 1);
            var date2 = new DateTime(2025, 4, 1);

            // Первая загрузка
            NdsRatesContext.Load(date1);

            var sentinel = new RateInfo
            {
                ID = Guid.NewGuid(),
                GroupeCode = "0000000000",
                TaxAdvalor = 99m,
                HasException = 0
            };
            GetReducedRates().Add(sentinel);

            // Загрузка с другой датой — не должна сбрасывать кэш и повторно ходить в БД
            NdsRatesContext.Load(date2);

            Assert.IsTrue(GetReducedIsLoaded(), "_isLoaded должен оставаться true при смене даты.");
            Assert.IsTrue(GetReducedRates().Contains(sentinel),
                "Кэш не должен сбрасываться при Load с новой датой — данные уже загружены.");
            Assert.AreEqual(date2.Date, GetReducedLoadedDate(),
                "_loadedDate должна обновляться на актуальную дату.");
        }

        /// <summary>
        /// Тест 9: Load с реальной датой загружает данные из БД.
        /// </summary>
        [TestMethod]
        public void Load_Production_SetsIsLoadedAndPopulatesRates()
        {
            // Загружаем данные из БД
            NdsRatesContext.Load(new DateTime(2025, 6, 1));

            // Setup cleared the cache, so this Load goes to the database. The data there must
            // include at least one base rate, marked by GroupeCode "%" or an empty GroupeCode.
            Assert.IsTrue(GetReducedIsLoaded(),
                "После продуктивного Load _isLoaded должен быть true.");

            var rates = GetReducedRates();
            Assert.IsTrue(rates.Count > 0,
                "После продуктивного Load список ставок должен содержать хотя бы одну запись.");
            Assert.IsTrue(rates.Any(r => string.IsNullOrEmpty(r.GroupeCode) || r.GroupeCode == "%"),
                "В загруженных ставках должна присутствовать хотя бы одна базовая ставка (GroupeCode = '%' или пустой).");
        }

        /// <summary>
        /// Тест 10: проверяет GetBaseRate на данных из БД.
        /// Arrange — загружаем реальную БД.
        /// Act — вызываем GetBaseRate.
        /// Assert — ставка содержит ожидаемые характеристики базовой ставки.
        /// </summary>
        [TestMethod]
        public void GetBaseRate_Production_UsesPreFilteredBaseRates()
        {
            // Loads rates from the database, then asks for the base rate with an empty TNVED. The
            // expected Comment is the same text ReducedNdsRatesScope.CreateBaseRate uses, and the
            // base rate must carry no documents and HasException 0.
            var testDate = new DateTime(2025, 6, 1);
            NdsRatesContext.Load(testDate);

            // Act
            var baseRate = NdsRatesContext.GetBaseRate(testDate, string.Empty);

            // Assert
            Assert.IsNotNull(baseRate, "GetBaseRate должен вернуть базовую ставку НДС.");
            Assert.AreEqual(0, baseRate.ReducedNdsDocCodesList.Length,
                "Базовая ставка не должна иметь ReducedNdsDocCodes.");
            Assert.AreEqual(0, baseRate.HasException,
                "Базовая ставка не должна быть исключением.");
            Assert.AreEqual("Базовая ставка НДС", baseRate.Comment,
                "Комментарий должен быть установлен корректно.");
        }

        /// <summary>
        /// Тест 11: Проверяет, что тестовый режим (через _rates) также работает корректно.
        /// </summary>
        [TestMethod]
        public void GetBaseRate_TestInjection_WorksWithAddRate()
        {
            // Arrange — имитируем внедрение базовой ставки НДС 12%
            NdsRatesContext.AddRate(new RateInfo
            {
                ID = Guid.NewGuid(),
                GroupeCode = "%",
                TaxAdvalor = 12m,
                ReducedNdsDocCodes = null,
                HasException = 0,
                BeginDate = DateTime.MinValue,
                EndDate = DateTime.MinValue
            });

            // AddRate comes before Load, and Load is still expected to set _isLoaded. The
            // date-free GetBaseRate is then expected to return the injected rate of 12, whose
            // BeginDate and EndDate are both DateTime.MinValue.
            NdsRatesContext.Load(new DateTime(2024, 6, 1));

            // Убеждаемся, что после Load с инжектированными ставками _isLoaded выставлен
            Assert.IsTrue(GetReducedIsLoaded(),
                "После Load с инжектированными ставками _isLoaded должен быть true.");

            // Act — GetBaseRate (без даты) работает в тестовом режиме через _rates
            var baseRate = NdsRatesContext.GetBaseRate(string.Empty);

            // Assert
            Assert.IsNotNull(baseRate, "GetBaseRate должен работать в тестовом режиме через _rates.");
            Assert.AreEqual(12m, baseRate.TaxAdvalor, "Тестовая ставка 12% должна возвращаться корректно.");
        }

        /// <summary>
        /// Тест 12: повторная обработка множества разных дат.
        /// Подтверждает, что множество дат НЕ запускает массовую перезагрузку БД.
        /// </summary>
        [TestMethod]
        public void Load_G40Scenario_ManyDistinctDatesAllUseSharedCache()
        {
            // Десять разных дат с шагом в месяц.
            var roleDates = Enumerable.Range(0, 10)
                .Select(i => new DateTime(2025, 1, 1).AddMonths(i))
                .ToList();

            // Первый прогон: только одна загрузка из БД
            foreach (var date in roleDates)
            {
                // Loads ten dates, the first of each of ten consecutive months. All ten Loads in
                // the first pass are expected to share one fetch, and the marker added afterwards
                // must survive a second pass over the same ten dates.
                NdsRatesContext.Load(date);
            }

            Assert.IsTrue(GetReducedIsLoaded(), "После первого прогона _isLoaded должен быть true.");

            // Маркер = имитация реальных данных из БД
            var sentinel = new RateInfo
            {
                ID = Guid.NewGuid(),
                GroupeCode = "0000000000",
                TaxAdvalor = 99m,
                HasException = 0
            };
            GetReducedRates().Add(sentinel);

            // Второй прогон — те же даты; ни одного обращения к БД.
            foreach (var date in roleDates)
            {
                NdsRatesContext.Load(date);
            }

            Assert.IsTrue(GetReducedRates().Contains(sentinel),
                $"Второй прогон по {roleDates.Count} датам не должен сбрасывать кэш.");
        }

        /// <summary>
        /// Removes the saved layout for "Broker.GTDDataShow", then deletes every recorded user
        /// inside one transaction. On any failure the transaction is rolled back and the exception
        /// rethrown, so _createdUserIds.Clear is skipped and the ids remain.
        /// </summary>
        private void DeleteTestUserInDb()
        {
            using (var conn = MSSQLUtils.CreateConnection())
            {
                conn.Open();
                using (var tx = conn.BeginTransaction())
                {
                    try
                    {
                        // Удаляем пользовательские настройки грида до удаления пользователя.
                        GridLayoutManager.Remove("Broker.GTDDataShow");
                        foreach (var id in _createdUserIds)
                        {
                            // Dapper binds the anonymous object's id to @id; passing tx enlists
                            // the command in the open transaction.
                            conn.Execute("DELETE FROM dbo.users WHERE ID = @id", new { id }, tx);
                        }
                        tx.Commit();
                    }
                    catch
                    {
                        tx.Rollback();
                        throw;
                    }
                }
            }
            _createdUserIds.Clear();
        }

        /// <summary>
        /// Saves the four G47 settings from AppData.Properties, applies the requested values, and
        /// writes the saved ones back on Dispose, so one test's settings do not reach the next.
        /// Disposing twice just writes the same saved values again.
        /// </summary>
        private sealed class G47SettingsScope : IDisposable
        {
            private readonly bool _autoCalc;
            private readonly bool _useCustomNds;
            private readonly decimal _nds;
            private readonly bool _isNds8;

            public G47SettingsScope(bool autoCalc, bool useCustomNds, decimal nds, bool isNds8)
            {
                // The old values are read before any assignment; moving the assignments above
                // these reads would save the test values instead.
                var g47 = AppData.Properties.G47;
                _autoCalc = g47.AutoCalc;
                _useCustomNds = g47.UseCustomNDS;
                _nds = g47.NDS;
                _isNds8 = g47.IsNDS8;

                g47.AutoCalc = autoCalc;
                g47.UseCustomNDS = useCustomNds;
                g47.NDS = nds;
                g47.IsNDS8 = isNds8;
            }

            public void Dispose()
            {
                var g47 = AppData.Properties.G47;
                g47.AutoCalc = _autoCalc;
                g47.UseCustomNDS = _useCustomNds;
                g47.NDS = _nds;
                g47.IsNDS8 = _isNds8;
            }
        }

        /// <summary>
        /// Replaces UIService.SelectRatesDelegate, the handler the tests give the candidate rates
        /// to and take one rate back from, and puts the previous delegate back on Dispose.
        /// </summary>
        private sealed class SelectRatesScope : IDisposable
        {
            private readonly SelectRates _previous;

            public SelectRatesScope(SelectRates handler)
            {
                _previous = UIService.SelectRatesDelegate;
                UIService.SelectRatesDelegate = handler;
            }

            public void Dispose()
            {
                UIService.SelectRatesDelegate = _previous;
            }
        }

        /// <summary>
        /// Переключает глобальный suppressor между bounded и aggressive режимами.
        /// </summary>
        private sealed class GlobalMessageBoxSuppressorModeScope : IDisposable
        {
            /// <summary>
            /// Reflection handle to the base class's private static suppressor field;
            /// GetValue(null) and SetValue(null, ...) act on the single shared instance.
            /// </summary>
            private static readonly FieldInfo GlobalSuppressorField =
                typeof(BaseDbTest).GetField("_globalMessageBoxSuppressor",
                    BindingFlags.NonPublic | BindingFlags.Static);

            /// <summary>
            /// Replaces the suppressor immediately with one in the requested mode.
            /// </summary>
            public GlobalMessageBoxSuppressorModeScope(bool aggressiveMode)
            {
                ReplaceGlobalSuppressor(aggressiveMode);
            }

            public void Dispose()
            {
                // Восстанавливаем базовый aggressive-режим.
                ReplaceGlobalSuppressor(aggressiveMode: true);
            }

            /// <summary>
            /// Disposes the current suppressor, if the field holds one, then stores a new one that
            /// answers Yes and whose callback does nothing.
            /// </summary>
            private static void ReplaceGlobalSuppressor(bool aggressiveMode)
            {
                (GlobalSuppressorField.GetValue(null) as MessageBoxSuppressor)?.Dispose();
                GlobalSuppressorField.SetValue(null, new MessageBoxSuppressor(
                    MessageBoxSuppressor.DialogButton.Yes,
                    20,
                    s => { },
                    aggressiveMode));
            }
        }

        /// <summary>
        /// Replaces the whole static cache with two rates: a reduced rate for a TNVED prefix and
        /// document code, and a base rate for the given date. It marks the cache as loaded at that
        /// date. On Dispose, it puts the previous rates, date and flag back into the same list
        /// object.
        /// </summary>
        private sealed class ReducedNdsRatesScope : IDisposable
        {
            private readonly RateInfo[] _previousRates;
            private readonly DateTime _previousLoadedDate;
            private readonly bool _previousIsLoaded;

            private static readonly FieldInfo RatesField =
                typeof(NdsRatesContext).GetField("_rates", BindingFlags.NonPublic | BindingFlags.Static);
            private static readonly FieldInfo LoadedDateField =
                typeof(NdsRatesContext).GetField("_loadedDate", BindingFlags.NonPublic | BindingFlags.Static);
            private static readonly FieldInfo IsLoadedField =
                typeof(NdsRatesContext).GetField("_isLoaded", BindingFlags.NonPublic | BindingFlags.Static);

            public ReducedNdsRatesScope(DateTime date, string tnvedPrefix, decimal rate, string docCode)
            {
                var rates = (List<RateInfo>)RatesField.GetValue(null);
                // ToArray copies the list's references, so the Clear that follows does not lose
                // the saved rates.
                _previousRates = rates.ToArray();
                _previousLoadedDate = (DateTime)LoadedDateField.GetValue(null);
                _previousIsLoaded = (bool)IsLoadedField.GetValue(null);

                rates.Clear();

                // Пониженная ставка для заданного префикса ТНВЭД и кода документа.
                rates.Add(new RateInfo
                {
                    GroupeCode = tnvedPrefix,
                    TaxAdvalor = rate,
                    ReducedNdsDocCodes = docCode,
                    HasException = 0
                });

                // Базовая ставка, зависящая от даты: до 2026-01-01 — 12%, с 2026-01-01 — 16%.
                rates.Add(CreateBaseRate(date));

                // Stored as date.Date with _isLoaded true, the same state the Load tests expect
                // after a load from the database, so calls made during the test are expected to
                // use these two rates.
                LoadedDateField.SetValue(null, date.Date);
                IsLoadedField.SetValue(null, true);
            }

            // Дата смены базовой ставки НДС.
            private static readonly DateTime NdsRateChangeDate = new DateTime(2026, 1, 1);

            /// <summary>
            /// Chooses the rate by NdsRateChangeDate. For example, a date one day before the change
            /// date gives 12, BeginDate MinValue and EndDate the day before the change date. The
            /// change date itself is not before it, so it gives 16, BeginDate equal to the change
            /// date and EndDate MinValue.
            /// </summary>
            private static RateInfo CreateBaseRate(DateTime date)
            {
                bool beforeChange = date < NdsRateChangeDate;
                return new RateInfo
                {
                    GroupeCode = "%",
                    TaxAdvalor = beforeChange ? 12m : 16m,
                    ReducedNdsDocCodes = null,
                    HasException = 0,
                    Comment = "Базовая ставка НДС",
                    BeginDate = beforeChange ? DateTime.MinValue : NdsRateChangeDate,
                    EndDate = beforeChange ? NdsRateChangeDate.AddDays(-1) : DateTime.MinValue
                };
            }

            public void Dispose()
            {
                // Refills the list in place rather than swapping the field, so any reference
                // obtained through GetReducedRates during the test sees the restored rates.
                var rates = (List<RateInfo>)RatesField.GetValue(null);
                rates.Clear();
                rates.AddRange(_previousRates);
                LoadedDateField.SetValue(null, _previousLoadedDate);
                IsLoadedField.SetValue(null, _previousIsLoaded);
            }
        }

        /// <summary>
        /// Closes the first visible TWindow by polling. A background-priority DispatcherTimer fires
        /// about every millisecond; when it finds the window, it runs the optional hook, sets
        /// DialogResult to true and stops. Setting DialogResult closes a window shown with
        /// ShowDialog, so the test's modal call returns.
        /// </summary>
        private sealed class DialogCloser<TWindow> : IDisposable where TWindow : Window
        {
            private readonly DispatcherTimer _timer;
            private readonly Action<TWindow> _beforeClose;

            public DialogCloser(TimeSpan timeout, Action<TWindow> beforeClose = null)
            {
                _beforeClose = beforeClose;
                // The timer belongs to the dispatcher of the thread that builds the scope, so it
                // ticks only while that dispatcher is processing messages, for example during the
                // modal loop of ShowDialog.
                _timer = new DispatcherTimer(DispatcherPriority.Background)
                {
                    Interval = TimeSpan.FromMilliseconds(1)
                };
                _timer.Tick += (s, e) =>
                {
                    var window = Application.Current?.Windows.OfType<TWindow>().FirstOrDefault();
                    if (window != null && window.IsVisible)
                    {
                        // Вызов хука (если задан) до закрытия окна.
                        _beforeClose?.Invoke(window);
                        // Setting DialogResult on a window that was not shown with ShowDialog
                        // throws InvalidOperationException.
                        window.DialogResult = true;
                        _timer.Stop();
                    }
                };
                _timer.Start();
            }

            /// <summary>
            /// Stops polling if the dialog never appeared, so the timer cannot close a later window
            /// of the same type.
            /// </summary>
            public void Dispose()
            {
                _timer.Stop();
            }
        }
    }
}
