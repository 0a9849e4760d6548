/*
 * Checks that the per-item choice between a reduced and the base VAT rate is asked once and then
 * remembered. Init swaps NdsRatesContext's private static rate table, through reflection, for
 * three rows: two group codes at 5% tied to the LicenseDocs document codes, and a "%" row at 16%.
 * Init also forces the G47 settings, the old recalculation route and a fake ChooseRate dialog that
 * counts VAT prompts and answers with _answer. Cleanup puts all of that back. Each test builds a
 * goods item from a commodity code, a saved SelectedNDS and graph 44 document codes, calls
 * GetNDSRates or CalcG47Lines, and checks the prompt count, SelectedNDS and the main VAT line
 * rate. The patched state is static and shared, so every test depends on Init and Cleanup running
 * around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrokerDataClasses;
using BrokerDataClasses.Service.G47Recalc;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using UnitTests;

namespace DocumentsTest.G47
{
    /// <summary>
    /// По спорной группе НДС:
    ///  - после выбора ставка фиксируется на товаре и в пересчёт более НЕ попадает;
    ///  - отказ ⇒ базовая ставка, в повторные пересчёты не возвращается.
    /// </summary>
    [TestClass]
    public class NdsRateChoiceMemoryTests : BaseDbTest
    {
        /// <summary>
        /// Comma-separated codes placed in ReducedNdsDocCodes of both 5% rows; the tests attach
        /// "07053" and "07057" from this list to trigger the reduced-rate choice.
        /// </summary>
        private const string LicenseDocs = "07053, 07054, 07056, 07057";

        /// <summary>Дата пересчёта товара.</summary>
        private static readonly DateTime Date = new DateTime(2026, 10, 5);

        /// <summary>
        /// Handles to private static fields found by name; if a field is renamed, GetField returns
        /// null and Init fails with a NullReferenceException.
        /// </summary>
        private static readonly FieldInfo RatesField = typeof(NdsRatesContext)
            .GetField("_rates", BindingFlags.NonPublic | BindingFlags.Static);

        private static readonly FieldInfo LoadedDateField = typeof(NdsRatesContext)
            .GetField("_loadedDate", BindingFlags.NonPublic | BindingFlags.Static);

        private static readonly FieldInfo IsLoadedField = typeof(NdsRatesContext)
            .GetField("_isLoaded", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Values captured in Init so that Cleanup can restore the shared static and settings state
        /// exactly.
        /// </summary>
        private RateInfo[] _previousRates;
        private DateTime _previousLoadedDate;
        private bool _previousIsLoaded;
        private bool _previousAutoCalc;
        private bool _previousUseCustomNds;
        private decimal _previousNds;
        private bool _previousUseNewMechanism;
        private ChooseRate _previousChooseRate;

        /// <summary>Сколько раз спросили выбор ставки и каким был ответ.</summary>
        private int _asked;
        /// <summary>
        /// Rate the fake dialog picks for VAT requests; null makes it return null, which stands for
        /// the user cancelling.
        /// </summary>
        private decimal? _answer;

        [TestInitialize]
        public void Init()
        {
            // The existing list instance is cleared and refilled in place rather than replaced,
            // and its old contents are copied first for Cleanup.
            var rates = (List<RateInfo>)RatesField.GetValue(null);
            _previousRates = rates.ToArray();
            _previousLoadedDate = (DateTime)LoadedDateField.GetValue(null);
            _previousIsLoaded = (bool)IsLoadedField.GetValue(null);

            // справочник НДС: базовая 16% дефолтом, 5% в перечисленных льготных документах.
            rates.Clear();
            rates.Add(new RateInfo
            {
                GroupeCode = "3004",
                TaxAdvalor = 5m,
                ReducedNdsDocCodes = LicenseDocs,
                HasException = 0,
            });
            rates.Add(new RateInfo
            {
                GroupeCode = "9018",
                TaxAdvalor = 5m,
                ReducedNdsDocCodes = LicenseDocs,
                HasException = 0,
            });
            rates.Add(new RateInfo
            {
                GroupeCode = "%",
                TaxAdvalor = 16m,
                HasException = 0,
                Comment = "Базовая ставка НДС",
            });
            // The loaded date and flag are set to Date and true together with the injected rows,
            // matching the recalculation date every goods item uses.
            LoadedDateField.SetValue(null, Date);
            IsLoadedField.SetValue(null, true);

            var property = AppData.Properties.G47;
            _previousAutoCalc = property.AutoCalc;
            _previousUseCustomNds = property.UseCustomNDS;
            _previousNds = property.NDS;
            // Auto-calculation on, custom VAT off and VAT zero put the G47 settings into a known
            // state, independent of the machine's saved configuration.
            property.AutoCalc = true;
            property.UseCustomNDS = false;
            property.NDS = 0;

            _previousUseNewMechanism = G47RecalcRouting.UseNewMechanism;
            // The tests run through the old recalculation route; the previous routing value is
            // restored in Cleanup.
            G47RecalcRouting.UseNewMechanism = false;

            _asked = 0;
            _answer = 5m;
            _previousChooseRate = UIService.ChooseRateDelegate;
            // Requests for other rate types return their first offered rate and are not counted.
            // VAT requests increment _asked and return the offered rate equal to _answer. First
            // throws if that rate is not among those offered.
            UIService.ChooseRateDelegate = request =>
            {
                // выбор ставки спрашивается только по спорному типу НДС
                if (request.RateType != RateType.NDS)
                {
                    return request.Rates.FirstOrDefault();
                }

                _asked++;
                return _answer.HasValue
                    ? request.Rates.First(r => r.TaxAdvalor == _answer.Value)
                    : null;
            };
        }

        [TestCleanup]
        public void Cleanup()
        {
            // Restoring in reverse order of Init leaves the dialog, routing, settings and rate
            // table as they were before the test.
            UIService.ChooseRateDelegate = _previousChooseRate;
            G47RecalcRouting.UseNewMechanism = _previousUseNewMechanism;

            var property = AppData.Properties.G47;
            property.AutoCalc = _previousAutoCalc;
            property.UseCustomNDS = _previousUseCustomNds;
            property.NDS = _previousNds;

            var rates = (List<RateInfo>)RatesField.GetValue(null);
            rates.Clear();
            rates.AddRange(_previousRates);
            LoadedDateField.SetValue(null, _previousLoadedDate);
            IsLoadedField.SetValue(null, _previousIsLoaded);
        }

        [TestMethod]
        public void FirstLicenseDoc_Asks()
        {
            // Saved rate 16 plus document 07053 under group 3004 leads to one prompt; the answer 5
            // ends up both in SelectedNDS and on the VAT line.
            var goody = CreateGoody("3004900002", 16m, "07053");

            goody.GetNDSRates(pCheckChooseRate: true);

            Assert.AreEqual(1, _asked);
            Assert.AreEqual(5m, goody.SelectedNDS);
            Assert.AreEqual(5m, NdsRate(goody));
        }

        /// <summary>
        /// К документу, из-за которого спрашивали, добавлен ещё один льготный:
        /// повторно не спрашивает.
        /// </summary>
        [TestMethod]
        public void AnotherLicenseDocAdded_DoesNotAskAgain()
        {
            var goody = CreateGoody("3004900002", 16m, "07053");
            goody.GetNDSRates(pCheckChooseRate: true);

            // The list now holds 07053 and 07057, both reduced-rate documents, and the prompt
            // count must stay at 1.
            SetDocs(goody, "07053", "07057");
            goody.GetNDSRates(pCheckChooseRate: true);

            Assert.AreEqual(1, _asked);
            Assert.AreEqual(5m, goody.SelectedNDS);
            Assert.AreEqual(5m, NdsRate(goody));
        }

        [DataTestMethod]
        [DataRow(5)]
        [DataRow(16)]
        public void RecalcAfterChoice_DoesNotAskAgain(int chosen)
        {
            // DataRow passes ints, so each is cast to decimal for the comparisons; both the
            // reduced and the base answer must survive two full recalculations.
            _answer = chosen;
            var goody = CreateGoody("3004900002", 16m, "07053");

            goody.GetNDSRates(pCheckChooseRate: true);
            goody.CalcG47Lines(isAll: true);
            goody.CalcG47Lines(isAll: true);

            Assert.AreEqual(1, _asked);
            Assert.AreEqual((decimal)chosen, goody.SelectedNDS);
            Assert.AreEqual((decimal)chosen, NdsRate(goody));
        }

        [TestMethod]
        public void Cancelled_BaseRate_DoesNotAskOnRecalc()
        {
            // A null answer means the dialog returns no rate: the line falls back to 16, and the
            // later CalcG47Lines must not ask again.
            _answer = null;
            var goody = CreateGoody("3004900002", 16m, "07053");

            goody.GetNDSRates(pCheckChooseRate: true);
            goody.CalcG47Lines(isAll: true);

            Assert.AreEqual(1, _asked);
            Assert.AreEqual(16m, NdsRate(goody));
        }

        [TestMethod]
        public void DocsRemovedAndAddedAgain_AsksAgain()
        {
            var goody = CreateGoody("3004900002", 16m, "07053");
            goody.GetNDSRates(pCheckChooseRate: true);

            // With no documents the base rate applies without a prompt, so _asked stays 1.
            SetDocs(goody); // документы очистили
            goody.GetNDSRates(pCheckChooseRate: true);
            Assert.AreEqual(1, _asked);
            Assert.AreEqual(16m, NdsRate(goody));

            SetDocs(goody, "07053"); // документ вернули
            goody.GetNDSRates(pCheckChooseRate: true);

            // Restoring 07053 after the documents were cleared counts as a new case, so a second
            // prompt is expected.
            Assert.AreEqual(2, _asked);
            Assert.AreEqual(5m, NdsRate(goody));
        }

        [TestMethod]
        public void TnvedChangedToOtherReducedGroup_AsksAgain()
        {
            var goody = CreateGoody("3004900002", 16m, "07053");
            goody.GetNDSRates(pCheckChooseRate: true);

            // The code is changed inside IsLoaded false/true, as in CreateGoody; moving from group
            // 3004 to 9018 switches to the other reduced row.
            goody.IsLoaded = false;
            goody.g33 = "9018908409"; // так же спорная группа — сразу обязаны спросить снова
            goody.IsLoaded = true;
            goody.CalcG47Lines(isAll: true);

            Assert.AreEqual(2, _asked);
        }

        [TestMethod]
        public void OpenedWithReducedRate_DoesNotAsk()
        {
            // документы уже на строке: решение было принято в прежнем сеансе
            var goody = CreateGoody("3004900002", 5m, "07053", "07057");

            // Saved rate 5 with reduced documents already attached is treated as a decision made
            // earlier: zero prompts, and the line keeps 5.
            goody.CalcG47Lines(isAll: true);

            Assert.AreEqual(0, _asked);
            Assert.AreEqual(5m, NdsRate(goody));
        }

        [TestMethod]
        public void OpenedWithBaseRateAndLicenseDoc_AsksOnce()
        {
            _answer = 16m;
            var goody = CreateGoody("3004900002", 16m, "07053");

            // Saved rate 16 with a reduced document prompts on the first full recalculation only;
            // the answer 16 then holds through the second.
            goody.CalcG47Lines(isAll: true);
            goody.CalcG47Lines(isAll: true);

            Assert.AreEqual(1, _asked);
            Assert.AreEqual(16m, NdsRate(goody));
        }

        /// <summary>Ставка основной строки НДС графы 47.</summary>
        private static decimal NdsRate(GTDGoody goody)
        {
            // First throws if g47 has no main VAT line, so every test that calls this depends on
            // the recalculation having produced one.
            return goody.g47.List.First(i =>
                i.PaymentType == PaymentType.НДС && i.ItemType == G47ItemType.Main).Rate;
        }

        /// <summary>
        /// Собирает товар с графой 44 по перечню кодов документов. <paramref name="selectedNds"/> — сохранённая ставка в документе.
        /// </summary>
        private static GTDGoody CreateGoody(string tnved, decimal selectedNds, params string[] documentCodes)
        {
            // Each goods item lives in its own default document whose calculation date is Date,
            // matching the date of the injected rate table.
            var gtd = new GTD(null, null);
            gtd.LoadDefaultsGTD();

            gtd.IsLoaded = false;
            gtd.DateCalculate = Date;
            gtd.AutoCalcG47 = true;
            gtd.IsLoaded = true;

            // Goodys[0] is the first item of the default document, and the test works only with
            // that one.
            var goody = gtd.Goodys[0];
            goody.IsLoaded = false;
            goody.g33 = tnved;
            goody.SelectedNDS = selectedNds;
            SetDocs(goody, documentCodes);
            goody.IsLoaded = true;
            return goody;
        }

        private static void SetDocs(GTDGoody goody, params string[] documentCodes)
        {
            // Existing graph 44 rows are always removed first, so calling this with no codes
            // leaves the item without documents.
            goody.g44.IsLoaded = false;
            goody.g44.List.Clear();

            foreach (var code in documentCodes)
            {
                // Each row's code is set between IsLoaded false and true before it is added to the
                // list.
                var doc = new G44_Data(goody) { IsLoaded = false };
                doc.DocumentCode = code;
                doc.IsLoaded = true;
                goody.g44.List.Add(doc);
            }

            goody.g44.IsLoaded = true;
        }
    }
}
