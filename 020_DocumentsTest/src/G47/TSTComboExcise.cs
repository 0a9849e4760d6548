/*
 * Tests how GTDGoody turns an excise rate with TaxSign 2 and both TaxAdvalor and TaxSpecific set
 * into payment lines in g47. Two helpers build the RateInfo from currency and unit dictionary
 * records. Reflection reaches the non-public MakeComboExcise and DoPref methods and the private
 * secondCalcG47 field. Most tests build a GTD and a goody, assign SelectedExcise, switch on
 * AutoCalcG47 and call CalcG47Lines(true), then inspect the Main Proceeds lines or the
 * Hascomboexcise flag. One test uses TaxSign 0 to check that a single line results instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.SqlTypes;
using Core;
using System.Data;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses;
using UnitTests;
using FluentAssertions;

using G47Item = BrokerDataClasses.G47Item;

using BrokerDataClasses.Spr;
using Sector.Core;
using System.Xml.XPath;

namespace DocumentsTest.G47
{
    /// <summary>
    /// Тесты для комбо-акциза (двойная ставка: адвалорно + специфически)
    /// </summary>
    [TestClass]
    public class TSTComboExcise : BaseDbTest
    {
        /// <summary>
        /// Builds a RateInfo for the goody with the given rates, TaxSign and PaymentCode, a fixed
        /// TaxBase of 1 and currency and unit IDs from the dictionaries. goody.MainObject must be a
        /// GTD with gA set: the cast throws for any other type, and a null MainObject fails when gA
        /// is read.
        /// </summary>
        private BrokerDataClasses.RateInfo CreateExciseRate(BrokerDataClasses.GTDGoody goody, decimal advalor, decimal specific, byte taxSign = 2, string paymentCode = "4320")
        {
            var curr = (BrokerDataClasses.Spr.sprCurrency)AppData.Dictionarys.GetDictionary(12);
            // The unit dictionary is requested for the declaration's own date, so the unit record
            // picked can depend on gA.Date.
            var units = (BrokerDataClasses.Spr.sprUnits)AppData.Dictionarys.GetDictionary(2, ((BrokerDataClasses.GTD)goody.MainObject).gA.Date);
            // Each lookup falls back step by step: currency by code, else the first currency
            // record; unit by code, then by name, then the first unit record. If a dictionary list
            // is empty, First() throws InvalidOperationException.
            var kzt = curr.GetCurrencyByCode("KZT") ?? curr.List.Cast<BrokerDataClasses.Spr.sprCurrencyRec>().First();
            var kg = units.GetUnitByCode("166") ?? units.GetUnitByName("кг") ?? units.List.Cast<BrokerDataClasses.Spr.sprUnitsRec>().First();
            return new BrokerDataClasses.RateInfo(goody)
            {
                TaxAdvalor = advalor,
                TaxSpecific = specific,
                TaxSign = taxSign,
                PaymentCode = paymentCode,
                TaxCurrencyID = kzt.ID,
                TaxUnitID = kg.ID,
                TaxBase = 1m
            };
        }

        /// <summary>
        /// GetMethod returns null when no non-public instance method has this name, and the later
        /// Invoke then fails with NullReferenceException. Any exception thrown inside the invoked
        /// method arrives wrapped in TargetInvocationException.
        /// </summary>
        private static MethodInfo GetMakeComboExciseMethod()
        {
            return typeof(BrokerDataClasses.GTDGoody).GetMethod("MakeComboExcise", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        private static MethodInfo GetDoPrefMethod()
        {
            return typeof(BrokerDataClasses.GTDGoody).GetMethod("DoPref", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        /// <summary>
        /// Builds a detached GTD and a loaded goody with g45 = 100 and g38 = 50, sets a TaxSign 2
        /// excise of 5 and 10, and calls MakeComboExcise directly. The lines it produces are
        /// returned through comboList.
        /// </summary>
        private static BrokerDataClasses.GTDGoody CreateGoodyWithComboExcise(out List<BrokerDataClasses.G47Item> comboList)
        {
            // gA.Date is set before the dictionaries are read, because the unit dictionary below
            // is fetched for that date.
            var gtd = new BrokerDataClasses.GTD(null, null) { gA = { Date = DateTime.Today } };
            var goody = new BrokerDataClasses.GTDGoody(gtd) { IsLoaded = true };
            goody.g45 = 100m;
            goody.g38 = 50m;

            var curr = (BrokerDataClasses.Spr.sprCurrency)AppData.Dictionarys.GetDictionary(12);
            var units = (BrokerDataClasses.Spr.sprUnits)AppData.Dictionarys.GetDictionary(2, gtd.gA.Date);
            var kzt = curr.GetCurrencyByCode("KZT") ?? curr.List.Cast<BrokerDataClasses.Spr.sprCurrencyRec>().First();
            var kg = units.GetUnitByCode("166") ?? units.GetUnitByName("кг") ?? units.List.Cast<BrokerDataClasses.Spr.sprUnitsRec>().First();

            var excise = new BrokerDataClasses.RateInfo(goody)
            {
                TaxAdvalor = 5m,
                TaxSpecific = 10m,
                TaxSign = 2,
                PaymentCode = "4320",
                TaxCurrencyID = kzt.ID,
                TaxUnitID = kg.ID,
                TaxBase = 1m
            };
            goody.SelectedExcise = excise;

            comboList = new List<BrokerDataClasses.G47Item>();
            // The list object itself sits in the argument array, so any lines MakeComboExcise adds
            // to it are visible through comboList after Invoke returns.
            var parms = new object[] { 0, comboList };
            GetMakeComboExciseMethod().Invoke(goody, parms);
            return goody;
        }

        [TestCategory("ComboExcise")]
        [TestMethod]
        public void MakeComboExcise_SplitsIntoTwoMainLinesWithBases()
        {
            // Both collections are checked: the returned comboList and the goody's own g47 list
            // must each hold exactly two Main Proceeds lines.
            var goody = CreateGoodyWithComboExcise(out var comboList);

            Assert.AreEqual(2, comboList.Count, "Combo list should contain two excise lines");
            Assert.AreEqual(2, goody.g47.List.Count(s => s.PaymentType == BrokerDataClasses.PaymentType.Proceeds && s.ItemType == BrokerDataClasses.G47ItemType.Main));
            foreach (var item in comboList)
            {
                Assert.AreEqual(BrokerDataClasses.PaymentType.Proceeds, item.PaymentType);
                Assert.AreEqual("4320", item.PaymentModeCode, "PaymentModeCode should use default excise code when PaymentCode is empty");
                Assert.AreEqual("ИУ", item.PaymentCode, "PaymentCode should stay the same as in single-line excise branch");
                // With the helper's data, each line's TaxBase must equal g45, which is 100.
                Assert.AreEqual(goody.g45, item.TaxBase, "TaxBase must be set for each combo line");
                // TaxBaseSpec is only required to be non-negative, so any value from 0 upward
                // passes.
                Assert.IsTrue(item.TaxBaseSpec >= 0m, "TaxBaseSpec must be initialized for each combo line");
            }
        }

        [TestCategory("ComboExcise")]
        [TestMethod]
        public void DoPref_WithComboExcise_AddsPreferencePerLine()
        {
            var goody = CreateGoodyWithComboExcise(out var comboList);
            goody.IsLoaded = true;
            // The private secondCalcG47 field is set through reflection before DoPref runs. If the
            // field is renamed, GetField returns null and SetValue throws NullReferenceException.
            typeof(BrokerDataClasses.GTDGoody).GetField("secondCalcG47", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(goody, true);

            // The preference item is built with IsLoaded false, Code "П" and Koef 0, and the same
            // instance is passed for both combo lines.
            var pref36 = new BrokerDataClasses.g36Item(goody) { IsLoaded = false, Code = "П", Koef = 0 };

            foreach (G47Item item in comboList)
            {
                // DoPref is called once per combo line, with the line, the preference item and
                // true as arguments.
                var parms = new object[] { item, pref36, true };
                GetDoPrefMethod().Invoke(goody, parms);
            }

            var prefs = goody.g47.List.Where(s => s.PaymentType == PaymentType.Proceeds && s.ItemType == G47ItemType.Preference).ToList();
            // Two Preference lines are expected, one for each of the two Main lines from
            // MakeComboExcise.
            Assert.AreEqual(2, prefs.Count, "Each combo excise line should receive its own preference line");
            Assert.IsTrue(prefs.All(p => p.PaymentCode == "УМ"), "Preference lines must keep the excise preference code");
        }

        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_CreatesTwoLines_WhenTaxSignIs2()
        {
            // AutoCalcG47 starts false and is switched on only right before the explicit
            // CalcG47Lines call. Export direction and regime "40" are the same in every test that
            // uses CalcG47Lines.
            var gtd = new BrokerDataClasses.GTD(null, null) { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Export, RegimeCode = "40" }, AutoCalcG47 = false };
            var goody = new BrokerDataClasses.GTDGoody(gtd);
            
            // g33, g45 and g38 are assigned while IsLoaded is false, and IsLoaded is set back to
            // true once all three are in place.
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100m;
            goody.IsLoaded = true;
            
            var excise = CreateExciseRate(goody, 10m, 5m, 2, "4320");
            goody.SelectedExcise = excise;
            
            goody.IsLoaded = false;
            // g47 is emptied, with IsLoaded false around the call, so the count below reflects
            // only lines made by CalcG47Lines(true).
            goody.g47.List.Clear();
            goody.IsLoaded = true;
            
            gtd.AutoCalcG47 = true;
            goody.CalcG47Lines(true);
            
            var exciseLines = goody.g47.List.Where(s => s.ItemType == G47ItemType.Main && s.PaymentType == PaymentType.Proceeds).ToList();
            
            Assert.AreEqual(2, exciseLines.Count, "Комбо-акциз должен создавать 2 строки (advalor и specific)");
            // The assertions rely on list order: index 0 holds the advalorem part (Rate 10,
            // RateSpec 0) and index 1 the specific part (Rate 0, RateSpec 5).
            Assert.AreEqual(10m, exciseLines[0].Rate, "Первая строка должна иметь адвалорную ставку");
            Assert.AreEqual(0m, exciseLines[0].RateSpec, "Первая строка не должна иметь специфическую ставку");
            Assert.AreEqual(0m, exciseLines[1].Rate, "Вторая строка не должна иметь адвалорную ставку");
            Assert.AreEqual(5m, exciseLines[1].RateSpec, "Вторая строка должна иметь специфическую ставку");
            Assert.AreNotEqual(0m, exciseLines[0].TaxBase, "Первая строка должна иметь TaxBase");
            Assert.AreNotEqual(0m, exciseLines[1].TaxBase, "Вторая строка должна иметь TaxBase");
        }

        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_SetsCorrectPaymentModeCode()
        {
            var gtd = new BrokerDataClasses.GTD(null, null) { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Export, RegimeCode = "40" }, AutoCalcG47 = false };
            var goody = new BrokerDataClasses.GTDGoody(gtd);
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100m;
            goody.IsLoaded = true;
            
            // PaymentCode "4310" differs from the "4320" used in the other tests, so the
            // assertions show that both lines take PaymentModeCode from the rate and not from a
            // default.
            var excise = CreateExciseRate(goody, 10m, 5m, 2, "4310");
            goody.SelectedExcise = excise;
            
            goody.IsLoaded = false;
            goody.g47.List.Clear();
            goody.IsLoaded = true;
            
            gtd.AutoCalcG47 = true;
            goody.CalcG47Lines(true);
            
            var exciseLines = goody.g47.List.Where(s => s.ItemType == G47ItemType.Main && s.PaymentType == PaymentType.Proceeds).ToList();
            
            Assert.AreEqual(2, exciseLines.Count);
            Assert.AreEqual("4310", exciseLines[0].PaymentModeCode, "Первая строка должна иметь правильный PaymentModeCode");
            Assert.AreEqual("4310", exciseLines[1].PaymentModeCode, "Вторая строка должна иметь правильный PaymentModeCode");
        }

        [TestCategory("ComboExcise")]
        [TestMethod]
        public void RegularExcise_CreatesOneLine_WhenTaxSignIsNot2()
        {
            var gtd = new BrokerDataClasses.GTD(null, null) { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Export, RegimeCode = "40" }, AutoCalcG47 = false };
            var goody = new BrokerDataClasses.GTDGoody(gtd);
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100m;
            goody.IsLoaded = true;
            
            // With TaxSpecific 0 and TaxSign 0, the same goods must yield exactly one Main
            // Proceeds line.
            var excise = CreateExciseRate(goody, 10m, 0m, 0, "4320"); // TaxSign = 0 (обычный случай)
            goody.SelectedExcise = excise;
            
            goody.IsLoaded = false;
            goody.g47.List.Clear();
            goody.IsLoaded = true;
            
            gtd.AutoCalcG47 = true;
            goody.CalcG47Lines(true);
            
            var exciseLines = goody.g47.List.Where(s => s.ItemType == G47ItemType.Main && s.PaymentType == PaymentType.Proceeds).ToList();
            
            Assert.AreEqual(1, exciseLines.Count, "Обычная ставка акциза должна создавать только 1 строку");
        }

        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_SetsHascomboexciseFlag()
        {
            // Unlike the tests above, this test and the ones after it do not clear g47 before
            // CalcG47Lines.
            var gtd = new BrokerDataClasses.GTD(null, null) { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Export, RegimeCode = "40" }, AutoCalcG47 = false };
            var goody = new BrokerDataClasses.GTDGoody(gtd);
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100m;
            goody.IsLoaded = true;
            
            var excise = CreateExciseRate(goody, 10m, 5m, 2, "4320");
            goody.SelectedExcise = excise;
            
            gtd.AutoCalcG47 = true;
            goody.CalcG47Lines(true);
            
            // Only the flag on the goody is checked here; the lines themselves are not inspected.
            Assert.IsTrue(goody.Hascomboexcise, "Флаг Hascomboexcise должен быть установлен при комбо-акцизе");
        }

        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_CalculatesCorrectAmounts()
        {
            var gtd = new BrokerDataClasses.GTD(null, null) { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Export, RegimeCode = "40" }, AutoCalcG47 = false };
            var goody = new BrokerDataClasses.GTDGoody(gtd);
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100m;
            goody.IsLoaded = true;
            
            var excise = CreateExciseRate(goody, 10m, 5m, 2, "4320");
            goody.SelectedExcise = excise;
            
            gtd.AutoCalcG47 = true;
            goody.CalcG47Lines(true);
            
            var exciseLines = goody.g47.List.Where(s => s.ItemType == G47ItemType.Main && s.PaymentType == PaymentType.Proceeds).ToList();
            
            Assert.AreEqual(2, exciseLines.Count);
            
            // Первая строка (адвалорная): 1000 * 0.10 = 100
            var advalorLine = exciseLines.FirstOrDefault(e => e.Rate > 0);
            // Lines are picked by a positive Rate or RateSpec and not by index, so this test
            // passes whatever order the two lines come in.
            Assert.IsNotNull(advalorLine, "Должна быть адвалорная строка");
            // The advalorem amount is read from RateTotal, with a tolerance of 0.01.
            Assert.AreEqual(100m, advalorLine.RateTotal, 0.01m, "Адвалорная сумма должна быть 1000 * 0.10 = 100");
            
            // Вторая строка (специфическая): 100 * 5 = 500
            var specificLine = exciseLines.FirstOrDefault(e => e.RateSpec > 0);
            Assert.IsNotNull(specificLine, "Должна быть специфическая строка");
            // The specific amount is read from RateTotal2, not RateTotal: g38 of 100 times the
            // specific rate of 5 gives 500, again within 0.01.
            Assert.AreEqual(500m, specificLine.RateTotal2, 0.01m, "Специфическая сумма должна быть 100 * 5 = 500");
        }

        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_SetsDutyNumForSecondLine()
        {
            var gtd = new BrokerDataClasses.GTD(null, null) { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Export, RegimeCode = "40" }, AutoCalcG47 = false };
            var goody = new BrokerDataClasses.GTDGoody(gtd);
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100m;
            goody.IsLoaded = true;
            
            var excise = CreateExciseRate(goody, 10m, 5m, 2, "4320");
            goody.SelectedExcise = excise;
            
            gtd.AutoCalcG47 = true;
            goody.CalcG47Lines(true);
            
            var exciseLines = goody.g47.List.Where(s => s.ItemType == G47ItemType.Main && s.PaymentType == PaymentType.Proceeds).ToList();
            
            Assert.AreEqual(2, exciseLines.Count);
            // DutyNum separates the two lines: 0 for the first line in list order and 1 for the
            // second.
            Assert.AreEqual(0, (int)exciseLines[0].DutyNum, "Первая строка должна иметь DutyNum = 0");
            Assert.AreEqual(1, (int)exciseLines[1].DutyNum, "Вторая строка должна иметь DutyNum = 1");
        }

        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_BothLinesHaveSameTaxSign()
        {
            var gtd = new BrokerDataClasses.GTD(null, null) { gA = { Date = DateTime.Today }, Regime = { Direction = Direction.Export, RegimeCode = "40" }, AutoCalcG47 = false };
            var goody = new BrokerDataClasses.GTDGoody(gtd);
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100m;
            goody.IsLoaded = true;
            
            var excise = CreateExciseRate(goody, 10m, 5m, 2, "4320");
            goody.SelectedExcise = excise;
            
            gtd.AutoCalcG47 = true;
            goody.CalcG47Lines(true);
            
            var exciseLines = goody.g47.List.Where(s => s.ItemType == G47ItemType.Main && s.PaymentType == PaymentType.Proceeds).ToList();
            
            Assert.AreEqual(2, exciseLines.Count);
            // The rate was created with TaxSign 2, yet both lines must carry TaxSign 0, so the
            // combo marker stays on the rate and is not copied to the lines.
            Assert.AreEqual(0, (int)exciseLines[0].TaxSign, "Первая строка должна иметь TaxSign = 0 (advalor часть комбо)");
            Assert.AreEqual(0, (int)exciseLines[1].TaxSign, "Вторая строка должна иметь TaxSign = 0 (specific часть комбо)");
        }
        
    }
}
