/*
 * Integration tests for excise payment lines in G47 when a rate carries both a percentage and a
 * per-unit part. Each test builds a GTDGoody over a fresh GTD and sets tariff code, customs value
 * g45 and quantity g38 while IsLoaded is false. It then attaches a RateInfo from CreateExciseRate
 * as SelectedExcise and calls CalcG47Lines(true). The assertions read only g47.List lines that are
 * both AkzTax and Normal. The tests expect a TaxSign of 2 to produce two such lines and set
 * Hascomboexcise, and a TaxSign of 0 to produce one line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses;
using FluentAssertions;
using UnitTests.Tests;
using UnitTests.Extensions;
using BaseDict;
using Broker.InfoClasses;
using BrokerDataClasses.Utilites;
using BrokerDataClasses.Spr;
using UnitTests;
using Core;
using BrokerDataClasses.Configs;
using BrokerDataClasses.Utilites.Financial;
using BrokerDataClasses.Dictionarys.Spr;
using Assert = Microsoft.VisualStudio.TestTools.UnitTesting.Assert;
using Sector.Core;


namespace DocumentsTest.G47
{
    /// <summary>
    /// Every test uses tariff code 2203000100 and sets AutoCalcGB to false, so only the G47 excise
    /// calculation is exercised. CreateExciseRate reads the currency and unit dictionaries through
    /// AppData, so these tests need those dictionaries loaded.
    /// </summary>
    [TestClass]
    public class TSTComboExciseIntegration : BaseDbTest
    {
        // Регрессия: обычный акциз по-прежнему работает
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_RegressionTest_CompareWithRegularExcise()
        {
            // Тест 1: Обычный акциз (без комбо)
            var goodyRegular = new GTDGoody(new GTD()
            {
                gA = { Date = DateTime.Today },
                Regime = { Direction = Direction.Export, RegimeCode = "40" },
                AutoCalcG47 = true,
                AutoCalcGB = false
            });
            
            // The goods fields are assigned while IsLoaded is false, and the flag is set back to
            // true before the rate is selected and lines are calculated; the same order is
            // repeated in every test.
            goodyRegular.IsLoaded = false;
            goodyRegular.g33 = "2203000100";
            goodyRegular.g45 = 1000m;
            goodyRegular.g38 = 100;
            goodyRegular.IsLoaded = true;

            // Тест 1: Обычный экцизный товар с адвалорной ставкой
            var regularRate = CreateExciseRate(goodyRegular, 10, 0, 0, "4320");
            // The rate must be assigned before CalcG47Lines(true), because the assertions expect
            // the generated lines to carry its percentages, TaxSign and payment code.
            goodyRegular.SelectedExcise = regularRate;
            goodyRegular.CalcG47Lines(true);

            var g47SumRegular = goodyRegular.g47.List.Count;
            var listRegular = goodyRegular.g47.List
                .Where(s => s.PaymentType == PaymentType.AkzTax)
                .ToList();

            // Сумма по обычному акцизу
            var regularSumExcise = listRegular
                .Where(s => s.ItemType == G47ItemType.Normal)
                .Sum(s => s.RateTotal);

            // Тест 2: Комбо-акциз с теми же ставками (для сравнения сумм)
            var goody = new GTDGoody(new GTD()
            {
                gA = { Date = DateTime.Today },
                Regime = { Direction = Direction.Export, RegimeCode = "40" },
                AutoCalcG47 = true,
                AutoCalcGB = false
            });
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100;
            goody.IsLoaded = true;

            // The percentage (10) and per-unit amount (0) match the regular case, and only TaxSign
            // changes from 0 to 2. Any difference in totals therefore comes from the split into
            // two lines.
            var comboRate = CreateExciseRate(goody, 10, 0, 2, "4320");
            goody.SelectedExcise = comboRate;
            goody.CalcG47Lines(true);

            // Сумма по комбо-акцизу
            var comboLines = goody.g47.List.ToList()
                .Where(s => s.PaymentType == PaymentType.AkzTax)
                .Where(s => s.ItemType == G47ItemType.Normal)
                .ToList();

            // Each line's RateTotal and RateTotal2 are added together, because the percentage part
            // is reported in RateTotal and the per-unit part in RateTotal2. Here 10% of 1000 gives
            // 100, and a per-unit amount of 0 adds nothing, so the total must equal the regular
            // 100.
            var comboSumExcise = comboLines
                .Sum(s => s.RateTotal + s.RateTotal2);  // Сумма всех частей комбо-акциза

            // Проверки
            Assert.AreEqual(1, 
                listRegular.Where(s => s.ItemType == G47ItemType.Normal).Count(),
                "Обычный акциз должен создавать 1 основную строку");

            // Two Normal lines are still expected even though the per-unit amount is zero, so the
            // split depends on TaxSign and not on both parts being non-zero.
            Assert.AreEqual(2, 
                comboLines.Count,
                "Комбо-акциз должен создавать 2 основные строки");

            // The tolerance of 0.01 allows for rounding in the decimal totals.
            Assert.AreEqual(regularSumExcise, comboSumExcise, 
                0.01m,
                "Сумма акциза для комбо должна быть такой же, как для обычного акциза при одинаковых ставках");

            // Hascomboexcise is checked on both goods to show that the flag follows the selected
            // rate's TaxSign.
            Assert.IsFalse(goodyRegular.Hascomboexcise, 
                "У товара с обычным акцизом флаг Hascomboexcise не должен быть установлен");
            Assert.IsTrue(goody.Hascomboexcise, 
                "У товара с комбо-акцизом флаг Hascomboexcise должен быть установлен");
        }

        // Проверяет корректное суммирование адвалорной и специфической частей комбо-акциза
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_CorrectlySums_AdvalorAndSpecificParts()
        {
            var goody = new GTDGoody(new GTD()
            {
                gA = { Date = DateTime.Today },
                Regime = { Direction = Direction.Export, RegimeCode = "40" },
                AutoCalcG47 = true,
                AutoCalcGB = false
            });
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100;
            goody.IsLoaded = true;

            // Worked case: g45 = 1000 and 10% gives 100 in RateTotal, and g38 = 100 at 5 per unit
            // gives 500 in RateTotal2, for 600 in all.
            var exciseRate = CreateExciseRate(goody, 10m, 5m, 2, "4320");
            goody.SelectedExcise = exciseRate;
            goody.CalcG47Lines(true);

            var comboLines = goody.g47.List
                .Where(s => s.ItemType == G47ItemType.Normal && s.PaymentType == PaymentType.AkzTax)
                .ToList();

            Assert.AreEqual(2, comboLines.Count, "Должны быть созданы 2 строки");

            // Проверка адвалорной части
            var advalorLine = comboLines.FirstOrDefault(e => e.Rate > 0);
            // The two lines are told apart by which rate field is positive, Rate for the
            // percentage line and RateSpec for the per-unit line. If one line carried both, both
            // lookups could return that same line.
            var specificLine = comboLines.FirstOrDefault(e => e.RateSpec > 0);

            Assert.IsNotNull(advalorLine, "Должна быть адвалорная строка");
            Assert.IsNotNull(specificLine, "Должна быть специфическая строка");

            // Адвалорная часть: 10% от 1000 = 100
            Assert.AreEqual(100m, advalorLine.RateTotal, 0.01m,
                "Адвалорная часть должна быть рассчитана как 10% от 1000");

            // Специфическая часть: 5 × 100 = 500
            Assert.AreEqual(500m, specificLine.RateTotal2, 0.01m,
                "Специфическая часть должна быть рассчитана как 5 * 100");

            // Итоговая сумма: 100 + 500 = 600
            decimal totalCombo = advalorLine.RateTotal + specificLine.RateTotal2;
            Assert.AreEqual(600m, totalCombo, 0.01m,
                "Общая сумма комбо-акциза должна быть 600");
        }

        // Проверяет, что в режиме временного ввоза оба платежа получают правильные коды
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_WorksCorrectly_InTemporaryImportRegime()
        {
            // Regime code 53 is combined with G37_1 = "40" and G37_2 = "53" below, so the payment
            // codes are checked under that regime pair.
            var goody = new GTDGoody(new GTD()
            {
                gA = { Date = DateTime.Today },
                Regime = { Direction = Direction.Export, RegimeCode = "53" }, // временный ввоз
                AutoCalcG47 = true,
                AutoCalcGB = false
            });
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100;
            goody.g37.G37_1 = "40";
            goody.g37.G37_2 = "53";
            goody.IsLoaded = true;

            var exciseRate = CreateExciseRate(goody, 10m, 5m, 2, "4320");
            goody.SelectedExcise = exciseRate;
            goody.CalcG47Lines(true);

            var g47List = goody.g47.List
                .Where(s => s.PaymentType == PaymentType.AkzTax)
                .ToList();
            var comboLines = g47List
                .Where(s => s.ItemType == G47ItemType.Normal)
                .ToList();

            Assert.AreEqual(2, comboLines.Count, 
                "В режиме временного ввоза должны быть созданы 2 основные строки комбо-акциза");

            // Проверяем что коды платежей правильно установлены
            foreach (var line in comboLines)
            {
                Assert.IsNotNull(line.PaymentModeCode, "PaymentModeCode должен быть установлен");
                // Only the "43" prefix is checked here, and the code passed in is 4320. The
                // exact-match check is in the payment-code test.
                Assert.IsTrue(line.PaymentModeCode.StartsWith("43"), 
                    "PaymentModeCode для акциза должен начинаться с '43'");
            }
        }

        // Тест различных PaymentCode для комбо-акциза
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_WorksWithDifferentPaymentCodes()
        {
            // Each code gets its own GTD and goods, so lines from one iteration cannot leak into
            // the next.
            var testPaymentCodes = new[] { "4310", "4320", "4330" };

            foreach (var paymentCode in testPaymentCodes)
            {
                var goody = new GTDGoody(new GTD()
                {
                    gA = { Date = DateTime.Today },
                    Regime = { Direction = Direction.Export, RegimeCode = "40" },
                    AutoCalcG47 = true,
                    AutoCalcGB = false
                });
                
                goody.IsLoaded = false;
                goody.g33 = "2203000100";
                goody.g45 = 1000m;
                goody.g38 = 100;
                goody.IsLoaded = true;

                var exciseRate = CreateExciseRate(goody, 10m, 5m, 2, paymentCode);
                goody.SelectedExcise = exciseRate;
                goody.CalcG47Lines(true);

                var comboLines = goody.g47.List
                    .Where(s => s.ItemType == G47ItemType.Normal && s.PaymentType == PaymentType.AkzTax)
                    .ToList();

                Assert.AreEqual(2, comboLines.Count, 
                    $"Для PaymentCode={paymentCode} должны быть созданы 2 строки");

                // Коды платежей должны соответствовать переданному PaymentCode
                foreach (var line in comboLines)
                {
                    // Both lines of the pair must carry exactly the payment code passed to the
                    // helper; neither line gets a different code.
                    Assert.AreEqual(paymentCode, line.PaymentModeCode, 
                        $"PaymentModeCode должен быть установлен в {paymentCode}");
                }
            }
        }

        // Проверяет, что обе строки комбо-акциза имеют одинаковую основу (TaxBase) и ненулевой вес (TaxBaseSpec)
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_BothLines_HaveCorrectTaxBases()
        {
            var goody = new GTDGoody(new GTD()
            {
                gA = { Date = DateTime.Today },
                Regime = { Direction = Direction.Export, RegimeCode = "40" },
                AutoCalcG47 = true,
                AutoCalcGB = false
            });
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            // The values differ from the other tests so that the expected results are distinct:
            // 1500 × 15% = 225 and 250 × 8 = 2000.
            goody.g45 = 1500m;
            goody.g38 = 250;
            goody.IsLoaded = true;

            var exciseRate = CreateExciseRate(goody, 15m, 8m, 2, "4320");
            goody.SelectedExcise = exciseRate;
            goody.CalcG47Lines(true);

            var comboLines = goody.g47.List
                .Where(s => s.ItemType == G47ItemType.Normal && s.PaymentType == PaymentType.AkzTax)
                .ToList();

            Assert.AreEqual(2, comboLines.Count);

            // Обе строки должны иметь одинаковую основу (наш g45 = 1500)
            foreach (var line in comboLines)
            {
                // TaxBase must be the full g45 on both lines, the per-unit line included.
                // TaxBaseSpec must be non-zero on both lines, the percentage line included.
                Assert.AreEqual(1500m, line.TaxBase, 0.01m, 
                    "Обе строки должны иметь одинаковую TaxBase = g45");
                Assert.AreNotEqual(0m, line.TaxBaseSpec, 
                    "Обе строки должны иметь TaxBaseSpec (вес)");
            }

            // Проверяем адвалорную сумму
            var advalorLine = comboLines.FirstOrDefault(e => e.Rate > 0);
            Assert.IsNotNull(advalorLine);
            Assert.AreEqual(225m, advalorLine.RateTotal, 0.01m,
                "Адвалорная сумма = 1500 * 0.15 = 225");

            // Проверяем специфическую сумму
            var specificLine = comboLines.FirstOrDefault(e => e.RateSpec > 0);
            Assert.IsNotNull(specificLine);
            Assert.AreEqual(2000m, specificLine.RateTotal2, 0.01m,
                "Специфическая сумма = 250 * 8 = 2000");
        }

        // Проверяет работу при обнулённой таможенной стоимости (Is_g45_clear=true), 
        // где основа должна быть 0, но специфическая часть всё равно считается по весу
        [TestCategory("ComboExcise")]
        [TestMethod]
        public void ComboExcise_WorksCorrectly_WithClearedCustomsValue()
        {
            var goody = new GTDGoody(new GTD()
            {
                gA = { Date = DateTime.Today },
                Regime = { Direction = Direction.Export, RegimeCode = "40" },
                AutoCalcG47 = true,
                AutoCalcGB = false
            });
            
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            // With g45 at 0 and Is_g45_clear set, the test expects both lines to exist, TaxBase to
            // be 0 on each line, and only the per-unit part to produce an amount.
            goody.g45 = 0m;
            goody.Is_g45_clear = true; // Стоимость очищена
            goody.g38 = 100;
            goody.IsLoaded = true;

            var exciseRate = CreateExciseRate(goody, 10m, 5m, 2, "4320");
            goody.SelectedExcise = exciseRate;
            goody.CalcG47Lines(true);

            var comboLines = goody.g47.List
                .Where(s => s.ItemType == G47ItemType.Normal && s.PaymentType == PaymentType.AkzTax)
                .ToList();

            // Комбо-акциз должен создаваться даже при нулевой стоимости
            Assert.AreEqual(2, comboLines.Count, 
                "Комбо-акциз должен создаваться даже при нулевой стоимости");

            // Основа должна быть 0
            foreach (var line in comboLines)
            {
                Assert.AreEqual(0m, line.TaxBase, "TaxBase должна быть 0 при Is_g45_clear = true");
            }

            // Адвалорная сумма должна быть 0
            var advalorLine = comboLines.FirstOrDefault(e => e.Rate > 0);
            // The percentage line is still found through Rate > 0, because Rate holds the 10% rate
            // and not the computed amount, which is 0 here.
            Assert.IsNotNull(advalorLine);
            Assert.AreEqual(0m, advalorLine.RateTotal, 0.01m,
                "Адвалорная сумма должна быть 0 при нулевой стоимости");

            // Специфическая сумма должна рассчитываться от веса: 100 * 5 = 500
            var specificLine = comboLines.FirstOrDefault(e => e.RateSpec > 0);
            Assert.IsNotNull(specificLine);
            // The per-unit part is independent of the cleared value: 100 × 5 = 500.
            Assert.AreEqual(500m, specificLine.RateTotal2, 0.01m,
                "Специфическая сумма должна рассчитываться от веса: 100 * 5 = 500");
        }

        /// <summary>
        /// Builds the rate passed to SelectedExcise from a percentage, a per-unit amount, TaxSign
        /// and PaymentCode. The currency is "KZT", falling back to the first dictionary entry. The
        /// unit is looked up by code "166", then by name "кг", then falls back to the first entry.
        /// If a dictionary is empty, First() throws InvalidOperationException.
        /// </summary>
        private RateInfo CreateExciseRate(GTDGoody goody, decimal advalor, decimal specific, byte taxSign, string paymentCode)
        {
            var currencies = (sprCurrency)AppData.Dictionarys.GetDictionary(ClassifierType.Currency);
            // The units dictionary is requested with the declaration date from gA, so MainObject
            // must be a GTD or the cast throws InvalidCastException.
            var units = (sprUnits)AppData.Dictionarys.GetDictionary(ClassifierType.Units, new object[] { ((GTD)goody.MainObject).gA.Date });

            var currency = currencies.GetCurrencyByCode("KZT")
                        ?? currencies.List.Cast<sprCurrencyRec>().First();
            var unit = units.GetUnitByCode("166")
                    ?? units.GetUnitByName("кг")
                    ?? units.List.Cast<sprUnitsRec>().First();

            // TaxBase is set to 1 on the rate itself. The tests read the generated lines' TaxBase,
            // which comes from g45 (1500 or 0), not this value.
            var rate = new RateInfo(goody)
            {
                TaxAdvalor      = advalor,
                TaxSpecific     = specific,
                TaxSign         = taxSign,
                PaymentCode     = paymentCode,

                TaxCurrencyID   = currency.ID,
                TaxUnitID       = unit.ID,

                TaxBase         = 1
            };
            return rate;
        }
    }
}
