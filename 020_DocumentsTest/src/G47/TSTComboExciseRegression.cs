/*
 * Checks how CalcG47Lines turns a selected excise rate into g47 payment lines, mainly when TaxSign
 * is 2 and the rate is expected to split into two lines. Each test builds its own GTD and GTDGoody
 * in memory. It sets the goods fields between IsLoaded = false and IsLoaded = true, and only then
 * attaches RateInfo objects made by CreateExciseRate. After CalcG47Lines(true) runs, the test
 * filters g47.List by ItemType and PaymentType and asserts line counts, PaymentCode values,
 * Hascomboexcise, amounts and the NDS TaxBase. The only inputs shared between tests are the static
 * AppData dictionaries and properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G47
{
    /// <summary>
    /// No instance fields exist, so the test methods share nothing but the static AppData lookups
    /// and can run in any order.
    /// </summary>
    [TestClass]
    public class TSTComboExciseRegression : BaseDbTest
    {
        /// <summary>
        /// Builds a rate for any payment type, not just excise; the full regression test also uses
        /// it for duty and antidumping rates. The currency is looked up first, then the unit, and
        /// both IDs go into the rate. The goody must already belong to a GTD, because its
        /// MainObject is cast to GTD to read gA.Date. The helper must also run after that date is
        /// set.
        /// </summary>
        private RateInfo CreateExciseRate(GTDGoody goody, decimal advalor, decimal specific, byte taxSign,
                                          string paymentCode)
        {
            // Dictionary 12 is cast to sprCurrency; the cast throws if the registry returns a
            // different type.
            var currencyDict = (sprCurrency)AppData.Dictionarys.GetDictionary(12);
            // The units dictionary takes the declaration date as a parameter, so tests that pin
            // gA.Date to a fixed day also pin the unit lookup.
            var unitsDict = (sprUnits)AppData.Dictionarys.GetDictionary(2, new object[] { ((GTD)goody.MainObject).gA.Date });
            // Falls back to the first currency record when "KZT" is missing. First() throws
            // InvalidOperationException if the dictionary is empty.
            var currency = currencyDict.GetCurrencyByCode("KZT") ?? currencyDict.List.Cast<sprCurrencyRec>().First();
            // Tries code "166", then the name "кг", then the first unit record; each fallback is
            // used only when the previous lookup returns null.
            var kgUnit = unitsDict.GetUnitByCode("166") ?? unitsDict.GetUnitByName("кг") ?? unitsDict.List.Cast<sprUnitsRec>().First();
            // TaxBase is fixed at 1m. Only TaxAdvalor, TaxSpecific, TaxSign and PaymentCode vary
            // between callers.
            return new RateInfo(goody)
            {
                TaxAdvalor = advalor,
                TaxSpecific = specific,
                TaxSign = taxSign,
                PaymentCode = paymentCode,
                TaxCurrencyID = currency.ID,
                TaxUnitID = kgUnit.ID,
                TaxBase = 1m
            };
        }

        /// <summary>
        /// Replaces the declaration's currency list with one KZT entry at Rate 1 and Base 1. An
        /// amount in that currency then converts one to one, so expected sums such as 100 or 1000
        /// can be compared directly. Only the first regular-excise test and the STZ NDS test call
        /// it, both after gA.Date is assigned, because the entry copies that date.
        /// </summary>
        private void SetKztRate(GTD gtd)
        {
            var list = gtd.CurrencyList;
            list.DefaultCountry = "398";
            // Clearing first leaves the new entry as the only rate in the list; any earlier entry
            // with the same code would otherwise stay alongside it.
            list.List.Clear();
            list.List.Add(new CurrencyInfo(list)
            {
                CurrencyID = Guid.NewGuid(),
                Code = "KZT",
                NameCurrency = "KZT",
                CountryCode = "398",
                CountryName = "KZ",
                Date = gtd.gA.Date,
                Base = 1,
                Rate = 1m,
                Status = CurrencyInfo.RateType.NBRK
            });
        }

        /// <summary>
        /// Подтверждает, что обычная ставка акциза (не составная) не затрагивается комбо графа
        /// и создает только одну строку акциза.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_DoesNotBreak_RegularExciseCalculation()
        {
            // Each assignment in this setup feeds CalcG47Lines: the date feeds the rate lookups,
            // and Direction and RegimeCode decide whether excise lines are produced at all.
            var gtd = new GTD();
            gtd.gA.Date = DateTime.Today;
            gtd.Regime.Direction = Direction.Import;
            gtd.Regime.RegimeCode = "40";
            gtd.AutoCalcG47 = true;
            SetKztRate(gtd);

            var goods = new GTDGoody(gtd);
            // Goods fields are set only while IsLoaded is false, and every test follows the same
            // bracket before selecting rates.
            goods.IsLoaded = false;
            goods.g33 = "2203000100";
            goods.g45 = 1000m;                 // Таможенная стоимость
            goods.g38 = 100m;                  // Вес

            goods.IsLoaded = true;

            // Advalor 10, specific 0 and TaxSign 0 make a plain one-part rate, so exactly one
            // FILLED okAkz line is expected.
            var exciseRate = CreateExciseRate(goods, 10m, 0m, 0, "4320"); // 10% обычный акциз
            goods.SelectedExcise = exciseRate; 

            // Builds the g47 lines from the selected rates; all assertions below read its output,
            // so it must come after every Selected* assignment.
            goods.CalcG47Lines(true);

            // Only FILLED okAkz lines are counted, so preference lines and lines of other payment
            // types do not change the count.
            var exciseLines = goods.g47.List.Where(s => s.PaymentType == PaymentType.okAkz && s.ItemType == G47ItemType.FILLED).ToList();

            Assert.AreEqual(1, exciseLines.Count, "Для обычной ставки акциза должна быть создана только одна строка");
            Assert.IsFalse(goods.Hascomboexcise, "Флаг Hascomboexcise не должен быть установлен для обычной ставки");
            // Worked value: g45 of 1000 at 10% gives 100. The third argument is a tolerance of
            // 0.01 for rounding.
            Assert.AreEqual(100m, exciseLines[0].RateTotal, 0.01m, "Сумма акциза должна быть рассчитана корректно");
        }

        /// <summary>
        /// Подтверждает, что комбо-акциз создается для импорта в режимах 40 и 53, но не для экспорта в режиме 10.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_WorksCorrectly_WithDifferentRegimes()
        {
            // Import under regimes 40 and 53 should produce the two combo lines; export under
            // regime 10 should produce none. Each call builds a fresh declaration.
            TestComboExciseForRegime(Direction.Import, "40", true);
            TestComboExciseForRegime(Direction.Import, "53", true);
            TestComboExciseForRegime(Direction.Export, "10", false);
        }

        /// <summary>
        /// Builds one goods item with a TaxSign 2 rate under the given direction and regime, then
        /// asserts either two combo lines with Hascomboexcise set or no excise lines at all.
        /// SetKztRate is not called here, so the currency list stays as the GTD constructor leaves
        /// it.
        /// </summary>
        private void TestComboExciseForRegime(Direction direction, string regimeCode, bool shouldCreateExcise)
        {
            // The object initializer assigns into the existing gA and Regime objects, not new
            // instances, which is why nested member initializers are used.
            var gtd = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = direction, RegimeCode = regimeCode }, AutoCalcG47 = true };
            var goods = new GTDGoody(gtd);
            goods.IsLoaded = false;
            goods.g33 = "2203000100"; 
            goods.g45 = 1000m;
            goods.g38 = 100m;

            // Only regime 53 gets the G37 pair, with G37_1 = "40" and G37_2 = "53"; the other
            // regimes leave g37 untouched.
            if (regimeCode == "53") {
                goods.g37.G37_1 = "40";
                goods.g37.G37_2 = "53";
            }

            goods.IsLoaded = true;

            // Advalor 10, specific 5 and TaxSign 2 make up the combo case used throughout these
            // tests.
            var excise = CreateExciseRate(goods, 10m, 5m, 2, "4320"); // Комбо-акциз
            goods.SelectedExcise = excise;

            goods.CalcG47Lines(true);

            var exciseLines = goods.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).ToList();
			
			// When no excise is expected, only the line count is checked; Hascomboexcise is not
			// asserted in that branch.
			if (shouldCreateExcise)
            {
                Assert.AreEqual(2, exciseLines.Count, $"Для режима {direction}/{regimeCode} должны быть созданы 2 строки комбо-акциза");
                Assert.IsTrue(goods.Hascomboexcise, $"Для режима {direction}/{regimeCode} флаг Hascomboexcise должен быть установлен");
            }
            else
            {
                Assert.AreEqual(0, exciseLines.Count, $"Для режима {direction}/{regimeCode} не должны быть созданы строки акциза");
            }
        }

        /// <summary>
        /// Подтверждает, что при частичной льготе по акцизу обе основные строки комбо-акциза
        /// создаются и получают PaymentCode 'УН'.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_WorksCorrectly_WithPreferences()
        {
            // Same import regime 40 setup as the combo tests, with a partial excise preference
            // added after the rate is selected.
            var gtd = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
            var goods = new GTDGoody(gtd);
            goods.IsLoaded = false;
            goods.g33 = "2203000100";
            goods.g45 = 1000m;
            goods.g38 = 100m;

            goods.IsLoaded = true;

            var excise = CreateExciseRate(goods, 10m, 5m, 2, "4320");
            goods.SelectedExcise = excise;
            // Preference code "П" with Koef 0.5 is the partial case. The tests below use Koef 0.0
            // for full exemption, and in those cases the main lines get a different PaymentCode.
            goods.g36.Excise.Code = "П";
            goods.g36.Excise.Koef = 0.5m;

            goods.CalcG47Lines(true);

            var exciseMainLines = goods.g47.List.Where(s => s.PaymentType == PaymentType.okAkz && s.ItemType == G47ItemType.FILLED).ToList();

            // The preference must not change how many main lines the combo produces: it stays two.
            Assert.AreEqual(2, exciseMainLines.Count, "Должны быть созданы 2 основные строки комбо-акциза");
            foreach (var item in exciseMainLines)
            {
                // Every main line must carry "УН", not only the first one.
                Assert.AreEqual("УН", item.PaymentCode, "При наличии льготы основные строки должны иметь PaymentCode = 'УН'");
            }
        }

        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_SetsCorrectPaymentCode_BasedOnExcise2()
        {
            // Тест 1: С SelectedExcise2 заполнено - должен быть PaymentCode 'УН'
            var gtd1 = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
            // First scenario: a combo rate with SelectedExcise2 set.
            var goods1 = new GTDGoody(gtd1);
            goods1.IsLoaded = false;
            goods1.g33 = "2203000100";
            goods1.g45 = 1000m;
            goods1.g38 = 100m;
            goods1.IsLoaded = true;
            var excise1 = CreateExciseRate(goods1, 10m, 5m, 2, "4320");
            goods1.SelectedExcise = excise1;
            // The same RateInfo instance is given to both SelectedExcise and SelectedExcise2; the
            // test only needs SelectedExcise2 to be non-null.
            goods1.SelectedExcise2 = excise1;  // Заполнено
            goods1.CalcG47Lines(true);

            var exciseLines1 = goods1.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).ToList();
            // Whether SelectedExcise2 is set or not, the combo still yields two lines; only
            // PaymentCode differs between the two scenarios.
            Assert.AreEqual(2, exciseLines1.Count);
            foreach (var item in exciseLines1)
            {
                Assert.AreEqual("УН", item.PaymentCode, "При наличии fSelectedExcise2 PaymentCode должен быть 'УН'");
            }

            // Тест 2: Без SelectedExcise2 - должен быть PaymentCode 'ИУ'
            var gtd2 = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
            // Second scenario: the same setup on a separate declaration, so nothing from the first
            // one leaks into it.
            var goods2 = new GTDGoody(gtd2);
            goods2.IsLoaded = false;
            goods2.g33 = "2203000100";
            goods2.g45 = 1000m;
            goods2.g38 = 100m;
            goods2.IsLoaded = true;
            var excise2 = CreateExciseRate(goods2, 10m, 5m, 2, "4320");
            goods2.SelectedExcise = excise2;
            // Set to null explicitly so the scenario does not depend on the property's initial
            // value.
            goods2.SelectedExcise2 = null;  // Не заполнено
            goods2.CalcG47Lines(true);

            var exciseLines2 = goods2.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).ToList();
            Assert.AreEqual(2, exciseLines2.Count);
            foreach (var item in exciseLines2)
            {
                // Without SelectedExcise2, both lines carry "ИУ", the same code the regular excise
                // tests expect.
                Assert.AreEqual("ИУ", item.PaymentCode, "Без fSelectedExcise2 PaymentCode должен быть 'ИУ'");
            }
        }
        /// <summary>
        /// Подтверждает, что акциз для СС/СТЗ может быть только для товаров из гр. 40 (иностранных товаров), если его включить в налоговую базу НДС.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_AllMainExciseLinesIncluded_InNDSCalculation()
        {
            // Builds an import regime 40 declaration with a G37 pair and a g40 item, then checks
            // which excise lines are numbered and what NDS base results.
            var gtd = new GTD();
            // A fixed date, not today, pins the currency and unit lookups that CreateExciseRate
            // performs.
            gtd.gA.Date = new DateTime(2021, 1, 2);
            gtd.Regime.Direction = Direction.Import;
            gtd.Regime.RegimeCode = "40";
            gtd.AutoCalcG47 = true;
            
            var goods = new GTDGoody(gtd);
            goods.IsLoaded = false;
            goods.g33 = "2203000100"; 
            goods.g45 = 1000m; 
            goods.g38 = 100m; 
            // G37_1 = "40" and G37_2 = "77" are the same pair as in the other single-line g40
            // tests.
            goods.g37.G37_1 = "40"; 
            goods.g37.G37_2 = "77";
            goods.IsLoaded = true;

            // SelectedSborMethod 1 with zero Osn and Dop and an empty display string leaves the
            // sbor part set to zero.
            goods.SelectedSborMethod = 1;
            goods.SelectedSborOsn = 0;
            goods.SelectedSborDop = 0;
            goods.SelectedSborRateDisplay = string.Empty;
            
            // Create a complete G40 item with all required fields populated
            var g40Item = new DocG40(goods) {
                TNVEDCode = "2203000100",
                DocDate = gtd.gA.Date,
                CustomsCost = 1000m,
                NetWeight = 100m,
                NetWeightQuantity = 100m,
                IsCalculatable = true
            };
            // The g40 item repeats the goods values: TNVEDCode equals g33, CustomsCost equals g45
            // (1000), and NetWeight equals g38 (100). IsCalculatable is true.
            goods.g40.List.Add(g40Item);
            
            var exciseRate = CreateExciseRate(goods, 10m, 5m, 2, "4320"); // Комбо-акциз с двумя частями
            goods.SelectedExcise = exciseRate;
			
            var ndsRate = new RateInfo(goods);
            ndsRate.TaxAdvalor = 20m;
            ndsRate.TaxSign = (byte)0;
            // SelectedNDS takes a plain decimal rate of 20.
            goods.SelectedNDS = 20m;

            goods.CalcG47Lines(true);

            // Lines with LineNumber 0 are excluded, so the expected count of one covers only
            // numbered excise lines.
            var exciseLines = goods.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz && s.LineNumber != 0).ToList();
            Assert.AreEqual(1, exciseLines.Count, "Акциз для СС/СТЗ может быть только для товаров из гр. 40");
            
            var ndsLine = goods.g47.List.FirstOrDefault(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.omakNDS);
            // The NDS base is checked only if an omakNDS line exists; if there is none, the test
            // passes on the line count alone.
            if (ndsLine != null)
            {
                // Worked value: if the numbered excise line has RateTotal 100, the expected base
                // is 1000 + 100 = 1100, accepted within a difference below 1.
                decimal expectedBase = 1000m + exciseLines[0].RateTotal;
                Assert.IsTrue(Math.Abs(ndsLine.TaxBase - expectedBase) < 1m,
                              "База НДС должна включать *только* акциз из 40 графы. " +
                              $"Ожидалось: {expectedBase}, Получено: {ndsLine.TaxBase}");
            }
        }

        /// <summary>
        /// Подтверждает, что комбо-акциз обрабатывает различные значения TaxSign правильно.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_HandlesAllTaxSigns()
        {
            // Each tuple holds the TaxSign to use, the expected number of FILLED okAkz lines, the
            // expected Hascomboexcise value and the failure message.
            var testCases = new (byte, int, bool, string)[]
            {
                (0, 1, false, "TaxSign=0 должен вести себя как обычный акциз"),
                (1, 1, false, "TaxSign=1 должен вести себя как обычный акциз"),
                (2, 2, true, "TaxSign=2 должен создавать комбо-акциз")
            };

            // Each case builds a new declaration, so a combo result from TaxSign 2 cannot carry
            // over to another case.
            foreach (var testCase in testCases)
            {
                var gtd = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
                var goods = new GTDGoody(gtd);
                goods.IsLoaded = false;               
                goods.g33 = "2203000100";
                goods.g45 = 1000m;
                goods.g38 = 100m;
                goods.IsLoaded = true;

                // Only TaxSign changes between cases; advalor 10 and specific 5 stay the same, so
                // any difference in the result comes from TaxSign alone.
                var excise = CreateExciseRate(goods, 10m, 5m, testCase.Item1, "4320");
                goods.SelectedExcise = excise;
                goods.CalcG47Lines(true);

                var exciseLines = goods.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).ToList();

                Assert.AreEqual(testCase.Item2, exciseLines.Count, testCase.Item4);
                Assert.AreEqual(testCase.Item3, goods.Hascomboexcise, $"Hascomboexcise неверен для TaxSign={testCase.Item1}");

                // For TaxSign 0 and 1, the single line keeps the rate's TaxSign and the "ИУ" code.
                // For TaxSign 2, each of the two lines is expected to carry TaxSign 0.
                if (testCase.Item1 != 2)
                {
                    Assert.IsTrue(exciseLines.All(i => i.TaxSign == testCase.Item1), $"TaxSign основной строки должен совпадать с исходным для TaxSign={testCase.Item1}");
                    Assert.IsTrue(exciseLines.All(i => i.PaymentCode == "ИУ"), "Обычный акциз должен иметь PaymentCode 'ИУ'");
                }
                else
                {
                    // All() over the two combo lines means both parts must have TaxSign 0, not
                    // just one.
                    Assert.IsTrue(exciseLines.All(i => i.TaxSign == 0), "Комбо строки должны иметь TaxSign сброшенный в 0");
                }
            }
        }

        /// <summary>
        /// Подтверждает, что комбо-акциза обрабатывает различные коды льгот правильно.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_PreferenceVariants_WorkCorrectly()
        {
            // First case: full excise preference on a combo rate.
            var gtd1 = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
            var goods1 = new GTDGoody(gtd1);
            goods1.IsLoaded = false;
            goods1.g33 = "2203000100";
            goods1.g45 = 1000m;
            goods1.g38 = 100m;
            goods1.IsLoaded = true;
            goods1.SelectedExcise = CreateExciseRate(goods1, 10m, 5m, 2, "4320");
            goods1.g36.Excise.Code = "П";
            // Koef 0.0 with code "П" is the full-exemption case. Here both main lines and both
            // preference lines are expected.
            goods1.g36.Excise.Koef = 0.0m;
            goods1.CalcG47Lines(true);

            var mainExcise1 = goods1.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).ToList();
            var prefExcise1 = goods1.g47.List.Where(s => s.ItemType == G47ItemType.PREFERENCE && s.PaymentType == PaymentType.okAkz).ToList();

            Assert.AreEqual(2, mainExcise1.Count, "Комбо-акциз должен создать 2 основные строки");
            // Preference lines follow the combo split: two main lines give two PREFERENCE lines.
            Assert.AreEqual(2, prefExcise1.Count, "При полном освобождении должны создаваться 2 строки преференций");
            
            // The expected main-line code depends on G37_1: "77" maps to G47_proc77, "78" to
            // G47_proc78, and any other value, including an unset one, to "УР".
            var expectedPaymentCode = goods1.g37.G37_1 == "77" 
                ? AppData.Properties.G47.G47_proc77 
                : goods1.g37.G37_1 == "78" 
                    ? AppData.Properties.G47.G47_proc78 
                    : "УР";

            Assert.IsTrue(mainExcise1.All(i => i.PaymentCode == expectedPaymentCode), $"Основные строки при льготе Koef=0 должны иметь PaymentCode '{expectedPaymentCode}'");
            // Preference lines carry "УМ" whatever the main-line code is.
            Assert.IsTrue(prefExcise1.All(i => i.PaymentCode == "УМ"), "Строки преференций должны иметь PaymentCode 'УМ'");

            // Тест 2: "Л" код льготы - акцизные льготы не обрабатываются
            var gtd2 = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
            // Second case: a separate declaration with code "Л" and no Koef assigned.
            var goods2 = new GTDGoody(gtd2);
            goods2.IsLoaded = false;
            goods2.g33 = "2203000100";
            goods2.g45 = 1000m;
            goods2.g38 = 100m;
            goods2.IsLoaded = true;
            goods2.SelectedExcise = CreateExciseRate(goods2, 10m, 5m, 2, "4320");
            goods2.g36.Excise.Code = "Л";
            goods2.CalcG47Lines(true);

            // Only PREFERENCE okAkz lines are counted here; the number of main lines is not
            // asserted in this case.
            var prefExcise2 = goods2.g47.List.Where(s => s.ItemType == G47ItemType.PREFERENCE && s.PaymentType == PaymentType.okAkz).ToList();
            Assert.AreEqual(0, prefExcise2.Count, "Код 'Л' не должен создавать строки преференций для акциза");
            // With "Л", the main lines must keep "ИУ", the same code as with no preference at all.
            Assert.IsTrue(goods2.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).All(i => i.PaymentCode == "ИУ"), "При коде 'Л' PaymentCode должен остаться 'ИУ'");
        }

        /// <summary>
        /// Подтверждает, что комбо-акциза работает корректно в комплексных сценариях
        /// с другими таможенными платежами.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_FullRegression_MixedPaymentsCalculated()
        {
            // Puts sbor, duty, combo excise, antidumping and NDS on one goods item and checks that
            // each payment type gets at least one FILLED line.
            var gtd = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
            var goods = new GTDGoody(gtd);
            goods.IsLoaded = false;               
            goods.g33 = "2203000100";
            goods.g45 = 1000m;
            goods.g38 = 100m;
            goods.IsLoaded = true;

            // SelectedSborMethod 2 with SelectedSborPercent 1 is set so that a sbor line can
            // appear.
            goods.SelectedSborMethod = 2;
            goods.SelectedSborPercent = 1m;

            // The duty rate comes from the same helper: advalor 5, TaxSign 0 and payment code
            // "2010".
            var duty = CreateExciseRate(goods, 5m, 0m, 0, "2010");
            goods.SelectedDuty = duty;

            var excise = CreateExciseRate(goods, 10m, 5m, 2, "4320");
            goods.SelectedExcise = excise;

            // The antidumping rate is built the same way: advalor 3, TaxSign 0 and payment code
            // "2050".
            var adeping = CreateExciseRate(goods, 3m, 0m, 0, "2050");
            goods.SelectedAntideping = adeping;

            goods.SelectedNDS = 20m;
            goods.CalcG47Lines(true);

            // Only FILLED lines are kept; the checks below look at which payment types appear, not
            // at amounts.
            var calculatedLines = goods.g47.List.Where(s => s.ItemType == G47ItemType.FILLED).ToList();

            Assert.IsTrue(calculatedLines.Any(s => s.PaymentType == PaymentType.okSbor), "Должна быть строка сбора");
            Assert.IsTrue(calculatedLines.Any(s => s.PaymentType == PaymentType.okTam), "Должна быть строка пошлины");
            // At least two, not exactly two, so extra excise lines would not fail this test.
            Assert.IsTrue(calculatedLines.Count(s => s.PaymentType == PaymentType.okAkz) >= 2, "Должны быть строки акциза (комбо)");
            Assert.IsTrue(calculatedLines.Any(s => s.PaymentType == PaymentType.okAntidemp), "Должна быть строка антидемпинговой пошлины");
            Assert.IsTrue(calculatedLines.Any(s => s.PaymentType == PaymentType.omakNDS), "Должна быть строка НДС");
        }

        /// <summary>
        /// Подтверждает, что обычный акциз (TaxSign=0) формирует одну строку
        /// с корректными PaymentCode, базами и суммами.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_SingleLineExcise_RegressesCorrectly()
        {
            // Regular import regime 40 setup for a single-line excise that has both an advalor and
            // a specific part.
            var gtd = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
            var goods = new GTDGoody(gtd);
            goods.IsLoaded = false;              
            goods.g33 = "2203000100";
            goods.g45 = 1000m; 
            goods.g38 = 100m;
            goods.IsLoaded = true;

            // Настройка регулярной ставки акциза (не комбо)
            goods.g36.Excise.Code = "О";
            // Code "О" with Koef 1.0 is set before the rate; the test expects the line to keep
            // "ИУ" afterwards.
            goods.g36.Excise.Koef = 1.0m;
            // TaxSign 0 with a non-zero specific part of 5 must still give one line, holding the
            // advalor amount in RateTotal and the specific amount in RateTotal2.
            goods.SelectedExcise = CreateExciseRate(goods, 10m, 5m, 0, "4320");
            goods.CalcG47Lines(true);

            var exciseLines = goods.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).ToList();

            Assert.AreEqual(1, exciseLines.Count, "Обычный акциз должен формировать одну строку");
            Assert.IsFalse(goods.Hascomboexcise, "Флаг Hascomboexcise не должен устанавливаться для одиночного акциза");

            // Single() also re-checks that exactly one line exists; it throws if the count
            // assertion above were ever relaxed.
            var line = exciseLines.Single();
            Assert.AreEqual("ИУ", line.PaymentCode, "PaymentCode для одиночного акциза должен оставаться 'ИУ'");
            // TaxBase equals g45 (1000). TaxBaseSpec is only required to be positive, not a
            // specific value.
            Assert.AreEqual(1000m, line.TaxBase, 0.01m, "Стоимостная база должна заполняться");
            Assert.IsTrue(line.TaxBaseSpec > 0, "Специфическая база должна быть заполнена");
            Assert.AreEqual(100m, line.RateTotal, 0.01m, "Адвалорная сумма должна быть 1000 * 10%");
            // Worked value: specific 5 per unit times g38 of 100 gives 500. Together with the
            // advalor 100, the line holds 600 of excise.
            Assert.AreEqual(500m, line.RateTotal2, 0.01m, "Специфическая сумма должна быть 5 * 100");
        }

        /// <summary>
        /// Подтверждает, что одиночный акциз обрабатывает различные льготы правильно.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void SingleExcise_PreferenceVariants_WorkCorrectly()
        {
            // First case: full exemption (Koef 0.0) on a TaxSign 0 rate.
            var gtd1 = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
            var goods1 = new GTDGoody(gtd1);
            goods1.IsLoaded = false;
            goods1.g33 = "2203000100";
            goods1.g45 = 1000m;
            goods1.g38 = 100m;
            goods1.IsLoaded = true;
            goods1.SelectedExcise = CreateExciseRate(goods1, 10m, 5m, 0, "4320");
            goods1.g36.Excise.Code = "П";
            goods1.g36.Excise.Koef = 0.0m;
            goods1.CalcG47Lines(true);

            var mainExcise1 = goods1.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).ToList();
            var prefExcise1 = goods1.g47.List.Where(s => s.ItemType == G47ItemType.PREFERENCE && s.PaymentType == PaymentType.okAkz).ToList();

            Assert.AreEqual(1, mainExcise1.Count, "Одиночный акциз должен давать одну основную строку");
            // A single-line excise gives one PREFERENCE line, where the combo case gave two.
            Assert.AreEqual(1, prefExcise1.Count, "При Koef=0 должна быть одна строка преференций");
            
            // Same mapping from G37_1 to the expected code as in the combo preference test.
            var expectedPaymentCode = goods1.g37.G37_1 == "77" 
                ? AppData.Properties.G47.G47_proc77 
                : goods1.g37.G37_1 == "78" 
                    ? AppData.Properties.G47.G47_proc78 
                    : "УР";

            Assert.AreEqual(expectedPaymentCode, mainExcise1.Single().PaymentCode, $"Основная строка при Koef=0 должна иметь PaymentCode '{expectedPaymentCode}'");
            Assert.AreEqual("УМ", prefExcise1.Single().PaymentCode, "Строка преференции должна иметь PaymentCode 'УМ'");

            // Second case: partial exemption on a new declaration.
            var gtd2 = new GTD { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
            var goods2 = new GTDGoody(gtd2);
            goods2.IsLoaded = false;
            goods2.g33 = "2203000100";
            goods2.g45 = 1000m;
            goods2.g38 = 100m;
            goods2.IsLoaded = true;
            goods2.SelectedExcise = CreateExciseRate(goods2, 10m, 5m, 0, "4320");
            goods2.g36.Excise.Code = "П";
            // Koef 0.5 lies strictly between 0 and 1, which is the case that expects "УН" on the
            // main line.
            goods2.g36.Excise.Koef = 0.5m;
            goods2.CalcG47Lines(true);

            var mainExcise2 = goods2.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).ToList();
            var prefExcise2 = goods2.g47.List.Where(s => s.ItemType == G47ItemType.PREFERENCE && s.PaymentType == PaymentType.okAkz).ToList();

            Assert.AreEqual(1, mainExcise2.Count, "При частичном освобождении должна быть одна основная строка");
            Assert.AreEqual("УН", mainExcise2.Single().PaymentCode, "При Koef между 0 и 1 основная строка должна иметь PaymentCode 'УН'");
            // A partial exemption still creates a preference line, just as a full one does.
            Assert.AreEqual(1, prefExcise2.Count, "Должна быть одна строка преференций при частичной льготе");
            Assert.AreEqual("УМ", prefExcise2.Single().PaymentCode, "Строка преференции должна иметь PaymentCode 'УМ'");
        }

        /// <summary>
        /// Подтверждает, что одиночный акциз взаимодействует корректно с логикой НДС:
        /// база НДС включает обе части акциза.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void SingleExcise_AllMainLinesIncluded_InNDSCalculation()
        {
            // Same setup as the combo g40 test except TaxSign 0, so NDS must take both parts of
            // the single line.
            var gtd = new GTD();
            // A fixed date pins the dictionary lookups done in CreateExciseRate.
            gtd.gA.Date = new DateTime(2021, 1, 2);
            gtd.Regime.Direction = Direction.Import;
            gtd.Regime.RegimeCode = "40";
            gtd.AutoCalcG47 = true;
            
            var goods = new GTDGoody(gtd);
            goods.IsLoaded = false;
            goods.g33 = "2203000100"; 
            goods.g45 = 1000m; 
            goods.g38 = 100m;
            goods.g37.G37_1 = "40"; 
            goods.g37.G37_2 = "77";
            goods.IsLoaded = true;

            // The sbor part is zeroed the same way as in the combo g40 test.
            goods.SelectedSborMethod = 1;
            goods.SelectedSborOsn = 0;
            goods.SelectedSborDop = 0;
            goods.SelectedSborRateDisplay = string.Empty;
            // The g40 item again mirrors g33, g45 and g38.
            var g40Item = new DocG40(goods) {
                TNVEDCode = "2203000100",
                DocDate = gtd.gA.Date,
                CustomsCost = 1000m,
                NetWeight = 100m,
                NetWeightQuantity = 100m,
                IsCalculatable = true
            };
            goods.g40.List.Add(g40Item);

            // A TaxSign 0 rate with both parts set, to be compared against the combo case.
            goods.SelectedExcise = CreateExciseRate(goods, 10m, 5m, 0, "4320");
            goods.SelectedNDS = 20m;
            
            goods.CalcG47Lines(true);

            // FirstOrDefault takes the first FILLED okAkz line; the count is not asserted here.
            var exciseLine = goods.g47.List.FirstOrDefault(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz);
            Assert.IsNotNull(exciseLine, "Ожидалась одна строка акциза");
            
            var ndsLine = goods.g47.List.FirstOrDefault(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.omakNDS);
            Assert.IsNotNull(ndsLine, "Ожидалась строка НДС");
            
            // Worked value: with the amounts from the single-line test (100 and 500), the expected
            // base is 1000 + 100 + 500 = 1600, accepted within a difference below 1.
            decimal expectedBase = 1000m + exciseLine.RateTotal + exciseLine.RateTotal2; // Обе части акциза
            Assert.IsTrue(Math.Abs(ndsLine.TaxBase - expectedBase) < 1m,
                          $"База НДС должна включать обе части акциза. Ожидалось {expectedBase}, получено {ndsLine.TaxBase}");
        }

        /// <summary>
        /// Когда код освобождения по НДС 'ОО' = Koef 0.0 (полное освобождение),
        /// база НДС включает все части комбо-акциза.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_NDSBase_WithPaymentCodeUN_UsesSumOfComboExcise()
        {
            // A fixed date with import regime 40 and no G37 pair or g40 item, so the combo lines
            // come from the selected rate alone.
            var gtd = new GTD { gA = { Date = new DateTime(2022, 5, 1) }, Regime = { Direction = Direction.Import, RegimeCode = "40" }, AutoCalcG47 = true };
            var goods = new GTDGoody(gtd);
            goods.IsLoaded = false;               
            goods.g33 = "2203000100";
            goods.g45 = 1000m; 
            goods.g38 = 100m;
            goods.IsLoaded = true;
            goods.g36.NDS.Code = "ОО";  // Полное освобождение НДС -> Koef = 0.0 -> PaymentCode = "УН".
            goods.g36.NDS.Koef = 0.0m;

            // The integer literals 10 and 5 convert implicitly to decimal parameters.
            goods.SelectedExcise = CreateExciseRate(goods, 10, 5, 2, "4320");

            goods.CalcG47Lines(true);

            // Both combo parts must exist before their sum can be compared with the NDS base.
            var exciseMainLines = goods.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).ToList();
            Assert.AreEqual(2, exciseMainLines.Count, "Должны быть две строки комбо-акциза");

            // SelectedNDS is not assigned in this test; the assertion only requires CalcG47Lines
            // to produce an omakNDS line.
            var ndsLine = goods.g47.List.FirstOrDefault(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.omakNDS);
            Assert.IsNotNull(ndsLine, "Строка НДС должна быть создана");
            Assert.AreEqual("УН", ndsLine.PaymentCode, "PaymentCode НДС должен стать 'УН' при Koef=0");

            // A missing okSbor line counts as 0, so the formula holds whether or not sbor is
            // produced.
            decimal sborAmount = goods.g47.List.FirstOrDefault(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okSbor)?.PaymentAmount ?? 0m;
            // Worked value: if the two combo lines paid 100 and 500 and there were no sbor line,
            // the expected base would be 1000 + 0 + 600 = 1600, within 0.01.
            Assert.AreEqual(1000m + sborAmount + exciseMainLines.Sum(s => s.PaymentAmount), ndsLine.TaxBase, 0.01m,
                            "База НДС должна суммировать обе части комбо-акциза и сбор");
        }

        /// <summary>
        /// Комбо-акциз для временного ввоза (Режим 53)
        /// использует сумму всех частей комбо-акциза в базе НДС.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_NDSBase_InTempImport_IncludesComboExcise()
        {
            // Regime 53 with G37_1 = "53" and G37_2 = "40", the reverse of the pair
            // TestComboExciseForRegime sets for regime 53.
            var gtd = new GTD { gA = { Date = new DateTime(2022, 5, 1) }, Regime = { Direction = Direction.Import, RegimeCode = "53" }, AutoCalcG47 = true };
            var goods = new GTDGoody(gtd);
            goods.IsLoaded = false;
            goods.g33 = "2203000100"; 
            goods.g45 = 1000m; 
            goods.g38 = 100m;
            goods.g37.G37_1 = "53";
            goods.g37.G37_2 = "40";
            goods.IsLoaded = true; 

            // Используем обычные ставки а НЕ СС/СТЗ
            goods.SelectedExcise = CreateExciseRate(goods, 10m, 5m, 2, "4320");
            // An NDS rate of 20 is set so that an omakNDS line can appear.
            goods.SelectedNDS = 20m;

            goods.CalcG47Lines(true);

            // The two combo lines are expected here even though the regime differs from the regime
            // 40 tests.
            var exciseMainLines = goods.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz).ToList();
            Assert.AreEqual(2, exciseMainLines.Count, "Должны быть две строки комбо-акциза");

            var ndsLine = goods.g47.List.FirstOrDefault(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.omakNDS);
            Assert.IsNotNull(ndsLine, "Строка НДС должна быть создана");

            // Missing sbor counts as 0, as in the test above.
            decimal sborAmount = goods.g47.List.FirstOrDefault(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okSbor)?.PaymentAmount ?? 0m;
            // Same base formula as under regime 40: g45 plus sbor plus the PaymentAmount of every
            // FILLED okAkz line.
            Assert.AreEqual(1000m + sborAmount + exciseMainLines.Sum(s => s.PaymentAmount), ndsLine.TaxBase, 0.01m,
                            "База НДС для временного ввоза должна суммировать обе части комбо-акциза и сбор");
        }

        /// <summary>
        /// Комбо-акциз для СТЗ (Режим 40) только
        /// учитывает акциз из гр. 40, а не из строки 47.
        /// </summary>
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_NDSBase_InSTZ_IncludesComboExcise()
        {
            // The STZ case combines a fixed date, a KZT-only currency list, a G37 pair and a g40
            // item, with a TaxSign 2 rate.
            var gtd = new GTD();
            gtd.gA.Date = new DateTime(2022, 5, 1);
            gtd.Regime.Direction = Direction.Import;
            gtd.Regime.RegimeCode = "40";
            gtd.AutoCalcG47 = true;
            // SetKztRate must run after the date assignment above, because it copies gA.Date into
            // the currency entry.
            SetKztRate(gtd);
            
            var goods = new GTDGoody(gtd);
            goods.IsLoaded = false;            
            goods.g33 = "2203000100";
            goods.g45 = 1000m; 
            goods.g38 = 100m; 
            goods.g37.G37_1 = "40"; 
            goods.g37.G37_2 = "77";
            goods.IsLoaded = true;

            // The sbor part is zeroed, so sborAmount below is expected to add little or nothing.
            goods.SelectedSborMethod = 1;
            goods.SelectedSborOsn = 0;
            goods.SelectedSborDop = 0;
            goods.SelectedSborRateDisplay = string.Empty;

            // The g40 item mirrors g33, g45 and g38, the same as in the other g40 tests.
            var g40Item = new DocG40(goods) {
                TNVEDCode = "2203000100",
                DocDate = gtd.gA.Date,
                CustomsCost = 1000m,
                NetWeight = 100m,
                NetWeightQuantity = 100m,
                IsCalculatable = true
            };

            goods.g40.List.Add(g40Item);

            // A combo rate is selected even though only one numbered excise line is expected.
            goods.SelectedExcise = CreateExciseRate(goods, 10m, 5m, 2, "4320");
            goods.SelectedNDS = 20m;
            
            goods.CalcG47Lines(true);

            // The LineNumber != 0 filter matters: only numbered excise lines enter both the count
            // and the base sum below.
            var exciseMainLines = goods.g47.List.Where(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okAkz && s.LineNumber != 0).ToList();
            Assert.AreEqual(1, exciseMainLines.Count, "Должна быть только одна строка комбо-акциза - из гр. 40");
            
            var ndsLine = goods.g47.List.FirstOrDefault(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.omakNDS);
            Assert.IsNotNull(ndsLine, "Строка НДС должна быть создана");
            
            decimal sborAmount = goods.g47.List.FirstOrDefault(s => s.ItemType == G47ItemType.FILLED && s.PaymentType == PaymentType.okSbor)?.PaymentAmount ?? 0m;
            // goods.g45 is used instead of the literal 1000. The sum covers only the numbered
            // lines kept by the filter above, so unnumbered excise lines do not enter the expected
            // base.
            Assert.AreEqual(goods.g45 + sborAmount + exciseMainLines.Sum(s => s.PaymentAmount), ndsLine.TaxBase, 0.01m, "База НДС в STZ должна суммировать обе части комбо-акциза и сбор");
        }
    }
}
