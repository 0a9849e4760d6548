/*
 * These regression tests load one deployed declaration file and run its table of other charges
 * (ОТР). They build DTS-1 and DTS-2 forms from it and check where a charge row's kopeck rounding
 * remainder lands. Each test gets a fresh GTD from LoadCaseDocument, so changes made to the table
 * in one test stay in that test. Tests that change global RoundProperty settings save the old
 * value and restore it in finally. ExpectedChargeInNationalCurrency gives a goody's charge in
 * tenge without any remainder, and the tests compare that with DTS values or with CalcArray(true).
 */
using System;
using System.IO;
using System.Linq;
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.DTS2;
using TableCosts = BrokerDataClasses.TableCosts;
using AllocationAlgorithm = BrokerDataClasses.AllocationAlgorithm;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;
using BrokerDTS = BrokerDataClasses.DTS.DTS1;


namespace DocumentsTest
{
    /// <summary>
    /// Регрессионные тесты ДТС-1: остаток округления копеек при распределении строки ОТР
    /// не должен уходить товару, у которого в этой строке стоит 0.
    /// Угловой случай - такой товар самый дорогой по гр.42.
    /// </summary>
    [TestClass]
    [DeploymentItem("TestDocuments\\DTS\\dts1_otr_zero_goody_nonzero.xd3", "TestDocuments\\DTS")]
    public class Dts1TableAllocationRoundingRegressionTests : BaseDbTest
    {
        /// <summary>
        /// Combined with BaseTest.fDocPath in LoadCaseDocument. The DeploymentItem attribute copies
        /// the file into the TestDocuments\DTS output folder.
        /// </summary>
        private const string CaseFile = "DTS\\dts1_otr_zero_goody_nonzero.xd3";

        //товар, в ОТР которого стоит 0 по гр.15,
        //но который при этом самый дорогой по гр.42 в документе
        private const int MostExpensiveGoodyNum = 4;

        //индекс гр.15 в массиве распределения
        private const int Row15 = 6;

        #region Поведение

        /// <summary>
        /// Checks only the corner goody; EveryGoodyWithZeroInOtr_HasZeroInDts widens the same rule
        /// to every goody with a zero.
        /// </summary>
        [TestMethod]
        public void GoodyWithoutOwnCharge_GetsNothingInDts()
        {
            GTD GTD = LoadCaseDocument();
            // Zero-based index into Goodys; the assertion messages tie it to goody 4.
            int НомерТовара = 3;

            // Precondition: if the file ever gives this goody a non-zero charge, the check below
            // would no longer test the corner case.
            Assert.AreEqual(
                0m,
                GTD.Goodys[НомерТовара].TableCostG15,
                "Предусловие: в ОТР по товару 4 гр.15 равна нулю.");

            BrokerDTS DTS = new BrokerDTS(null, 1, false, null, null);
            // The test reads DTS.Goodys at the same index as GTD.Goodys, so it relies on Assign
            // keeping goodys in declaration order.
            DTS.Assign(GTD);

            Assert.AreEqual(
                0m,
                DTS.Goodys[НомерТовара].G15,
                "Остаток округления не должен садиться на товар, у которого по этой строке ноль.");
        }

        [TestMethod]
        public void EveryGoodyWithZeroInOtr_HasZeroInDts()
        {
            GTD GTD = LoadCaseDocument();
            var _ = GTD.TableCosts;
            BrokerDTS DTS = new BrokerDTS(null, 1, false, null, null);
            DTS.Assign(GTD);

            int ТоварСНулем = 0;
            // Only goodys whose own ОТР value for row 15 is zero are checked; the rest are
            // skipped.
            for (int i = 0; i < GTD.Goodys.Count; i++)
            {
                if (GTD.Goodys[i].TableCostG15 != 0m)
                    continue;

                ТоварСНулем++;

                Assert.AreEqual(
                    0m,
                    DTS.Goodys[i].G15,
                    $"Товар #{GTD.Goodys[i].GoodyNum}: в ОТР гр.15 ноль, значит и в ДТС должен быть ноль.");
            }

            // Guards against a vacuous pass: with no zero-charge goody, the loop would assert
            // nothing.
            Assert.AreNotEqual(0, ТоварСНулем, "Тест выродился: в документе не осталось товаров с нулевой гр.15.");
        }

        [TestMethod]
        public void Dts_DiffersFromOtr_OnlyOnGoodyWithOwnCharge_AndOnlyByRemainder()
        {
            GTD GTD = LoadCaseDocument();
            TableCosts ТаблицаОТР = GTD.TableCosts;
            BrokerDTS DTS = new BrokerDTS(null, 1, false, null, null);
            DTS.Assign(GTD);

            // Row total of row 15 in tenge: converted from the row currency and rounded to two
            // places for the declaration date.
            decimal ТоварнаяГр15_Тг = RoundUtils.Round2(
                ТаблицаОТР.CurrencyList.Convert(
                    ТаблицаОТР.TotalG15.CurrencyCode,
                    "KZT",
                    ТаблицаОТР.TotalG15.Value
                ),
                2,
                GTD.gA.Date);

            // Sum of each goody's own share, each converted and rounded on its own, with no
            // remainder added.
            decimal ПечатаетсяВГр15 = GTD.Goodys.Sum(
                g => ExpectedChargeInNationalCurrency(GTD, ТаблицаОТР.TotalG15, g.TableCostG15));

            // For example, a row worth 100.00 KZT split into three shares of 33.33 sums to 99.99,
            // leaving a remainder of 0.01.
            decimal Остаток = ТоварнаяГр15_Тг - ПечатаетсяВГр15;

            // Without a remainder there is nothing to redistribute, and the loop below would prove
            // nothing.
            Assert.AreNotEqual(
                0m,
                Остаток,
                "Тест выродился: по гр.15 нет остатка округления, проверять нечего.");

            int ТоваровСОтличием = 0;
            for (int i = 0; i < GTD.Goodys.Count; i++)
            {
                // Expected DTS value for this goody if it received no remainder.
                decimal ТоварищИзОТР = ExpectedChargeInNationalCurrency(
                    GTD, ТаблицаОТР.TotalG15, GTD.Goodys[i].TableCostG15);

                decimal ТоварищИзДТС = DTS.Goodys[i].G15;
                if (ТоварищИзОТР == ТоварищИзДТС)
                    continue;

                ТоваровСОтличием++;

                // Any goody whose DTS value differs must have its own charge in the table.
                Assert.AreNotEqual(
                    0m,
                    GTD.Goodys[i].TableCostG15,
                    $"Товар #{GTD.Goodys[i].GoodyNum}: копейки ушли товару без собственного расхода.");

                // The whole remainder must land on that goody, not a part of it.
                Assert.AreEqual(
                    Остаток,
                    ТоварищИзДТС - ТоварищИзОТР,
                    $"Товар #{GTD.Goodys[i].GoodyNum}: отличие должно быть ровно остатком округления.");
            }

            // Exactly one recipient: the remainder is neither split nor dropped.
            Assert.AreEqual(
                1,
                ТоваровСОтличием,
                "Остаток по строке должен уходить ровно одному товару.");
        }

        [TestMethod]
        public void Dts1_CustomsValue_MatchesDtG45_AfterOtrRecalc()
        {
            // The global setting is forced off for this check and put back in finally, so a
            // failing assertion cannot leak it into other tests.
            bool РежимДоПроверки = RoundProperty.DtsCustomsValueFromXmlData;
            try
            {
                RoundProperty.DtsCustomsValueFromXmlData = false;
                Dts1_CustomsValue_MatchesDtG45_AfterOtrRecalc_InCurrentMode();
            }
            finally
            {
                RoundProperty.DtsCustomsValueFromXmlData = РежимДоПроверки;
            }
        }

        private void Dts1_CustomsValue_MatchesDtG45_AfterOtrRecalc_InCurrentMode()
        {
            GTD GTD = LoadCaseDocument();
            // Recalculates the goodys from the charge table before the DTS is filled from the
            // declaration.
            GTD.TableCosts.RecalcGoodys();

            BrokerDTS DTS = new BrokerDTS(null, 1, false, null, null);
            DTS.Assign(GTD);

            // Pairs each DTS goody with the GoodyNum at the same declaration index and keeps those
            // whose CustomsValue differs from G25a. The failure message lists them as #num (a !=
            // b).
            var Расхождения = DTS.Goodys
                .Select((g, i) => new { Num = GTD.Goodys[i].GoodyNum, g.CustomsValue, g.G25a })
                .Where(x => x.CustomsValue != x.G25a)
                .ToList();

            Assert.AreEqual(
                0,
                Расхождения.Count,
                "После пересчета ОТР г.25а ДТС-1 разошлась с г.45 ДТ по товарам: " +
                string.Join(", ", Расхождения.Select(x => $"#{x.Num} ({x.CustomsValue} != {x.G25a})")));
        }

        [TestMethod]
        public void G12_StillIncludesRemainder_AndEqualsSumOfG45()
        {
            // Runs under round mode 3 and restores the previous global mode afterwards, even if an
            // assertion fails.
            int ПредыдущийРежим = RoundProperty.TableCostRoundMode;
            try
            {
                RoundProperty.TableCostRoundMode = 3;
                G12_StillIncludesRemainder_AndEqualsSumOfG45_InCurrentMode();
            }
            finally
            {
                RoundProperty.TableCostRoundMode = ПредыдущийРежим;
            }
        }

        private void G12_StillIncludesRemainder_AndEqualsSumOfG45_InCurrentMode()
        {
            //гр.12 считается как сумма гр.45
            GTD GTD = LoadCaseDocument();
            TableCosts ТаблицаОТР = GTD.TableCosts;
            // Fills each goody's g45 from the table before the sums are taken.
            ТаблицаОТР.RecalcGoodys();

            // First, the total must equal the sum of g45. Next, each goody is rebuilt without the
            // remainder: its g42 is converted from the invoice currency, rounded, added to its own
            // net charges and rounded again. Those values must not sum to the total; if they did,
            // the remainder would have vanished from g45.
            Assert.AreEqual(
                GTD.Goodys.Sum(g => g.g45),
                ТаблицаОТР.TotalCustomsValue,
                "г.12 считается как сумма г.45.");

            //и остаток в нее по-прежнему входит
            Assert.AreNotEqual(
                GTD.Goodys.Sum(g => RoundUtils.Round2(
                    RoundUtils.Round2(
                        ТаблицаОТР.CurrencyList.Convert(ТаблицаОТР.TotalInvoiceValue.Currency.Code, "KZT", g.g42.Count),
                        2,
                        GTD.gA.Date)
                    + OtrChargesInNationalCurrency(GTD, g),
                    2,
                    GTD.gA.Date)),
                ТаблицаОТР.TotalCustomsValue,
                "Остаток округления обязан остаться в г.12, иначе это уже другой алгоритм.");
        }

        [TestMethod]
        public void Dts2_Method61_CurrencyPaymentRows_SkipGoodyWithZeroOtrCharge()
        {
            GTD GTD = LoadCaseDocument();

            // DTS-2 set up for customs cost method 6 with base method 1 in tenge, with both
            // calculation date and currency date set to the declaration date.
            DTSout_CUType DTS = new DTSout_CUType(GTD)
            {
                FormDTS = 2,
                DT = GTD,
                CustomsCostMethodCode = "6",
                BaseMethodCode = "1",
                CurrencyCode = "KZT",
                DateCalculate = GTD.gA.Date,
                CurrencyDate = GTD.gA.Date
            };

            // Assign builds the DTSCurrencyPayment rows. None may carry the goody number of the
            // corner goody, whose ОТР charge is zero.
            DTS.Assign(GTD);

            //по товару 4 расходов в ОТР нет, строки в ДТС-2 быть не должно
            Assert.IsFalse(
                DTS.DTSCurrencyPayment.Any(p => p.GoodsNum == MostExpensiveGoodyNum),
                "По товару 4 расходов в ОТР нет, строки в ДТС-2 быть не должно.");
        }

        [TestMethod]
        public void RecipientAlwaysHasOwnCharge_InEveryRoundingMode()
        {
            //проверяется инвариант: остаток округления зачисляется только товару с собственным расходом
            for (int РежимОкругления = 1; РежимОкругления <= 5; РежимОкругления++)
            {
                // Saved and restored per iteration, so each of modes 1 to 5 runs alone and the
                // original mode returns at the end.
                int ПредыдущийРежим = RoundProperty.TableCostRoundMode;
                try
                {
                    RoundProperty.TableCostRoundMode = РежимОкругления;

                    // Reloaded in every mode so the table state from the previous mode does not
                    // carry over.
                    GTD GTD = LoadCaseDocument();
                    TableCosts ТаблицаОТР = GTD.TableCosts;
                    // The test treats CalcArray(false) as plain per-goody shares and
                    // CalcArray(true) as shares after the remainder is placed. Row15 selects the
                    // row-15 column.
                    decimal[,] ОтрКакЕсть = ТаблицаОТР.CalcArray(false);
                    decimal[,] ПослеРаспределения = ТаблицаОТР.CalcArray(true);

                    for (int i = 0; i < GTD.Goodys.Count; i++)
                    {
                        // Unchanged goodys are skipped; only a goody that received something must
                        // have its own charge.
                        if (ПослеРаспределения[i, Row15] == ОтрКакЕсть[i, Row15])
                            continue;

                        Assert.AreNotEqual(
                            0m,
                            GTD.Goodys[i].TableCostG15,
                            $"Режим округления {РежимОкругления}, товар #{GTD.Goodys[i].GoodyNum}: остаток ушёл товару без собственного расхода.");
                    }
                }
                finally
                {
                    RoundProperty.TableCostRoundMode = ПредыдущийРежим;
                }
            }
        }

        [TestMethod]
        public void NonTableAllocatedRow_KeepsRemainderOnGoodyWithOwnCharge()
        {
            GTD GTD = LoadCaseDocument();
            TableCosts ТаблицаОТР = GTD.TableCosts;
            // Precondition: row 17 must not use table allocation, so this test covers the
            // weight-based path, not the table path.
            Assert.AreEqual(
                AllocationAlgorithm.WeightGross,
                ТаблицаОТР.TotalG17.AllocationAlgorithm,
                "Предусловие: гр.17 распределяется по весу брутто.");

            // A total with an odd cent is meant to keep weight shares from summing evenly; the
            // guard after the loop fails if no remainder appears.
            ТаблицаОТР.TotalG17.Value = 100000.01m;
            ТаблицаОТР.RecalcGoodys();

            decimal[,] ОтрКакЕсть = ТаблицаОТР.CalcArray(false);
            decimal[,] ПослеРаспределения = ТаблицаОТР.CalcArray(true);
            decimal Итог = RoundUtils.Round2(
                ТаблицаОТР.CurrencyList.Convert(
                    ТаблицаОТР.TotalG17.CurrencyCode,
                    "KZT",
                    ТаблицаОТР.TotalG17.Value),
                2,
                GTD.gA.Date);
            decimal Сумма = 0m;
            decimal СуммаПослеТелескопа = 0m;
            int ТоваровСОтличием = 0;
            for (int i = 0; i < GTD.Goodys.Count; i++)
            {
                // Column 8 is read as the row-17 column in both arrays. Sums before and after
                // placing the remainder are kept.
                Сумма += ОтрКакЕсть[i, 8];
                СуммаПослеТелескопа += ПослеРаспределения[i, 8];

                if (ОтрКакЕсть[i, 8] == ПослеРаспределения[i, 8])
                    continue;

                ТоваровСОтличием++;
                Assert.AreNotEqual(
                    0m,
                    ОтрКакЕсть[i, 8],
                    $"Товар #{GTD.Goodys[i].GoodyNum}: остаток по гр.17 ушёл товару без собственной доли.");
            }

            // The first check guards against a missing remainder. The second allows exactly one
            // recipient. The third requires the shares after placing to add up to the row total in
            // tenge.
            Assert.AreNotEqual(Итог, Сумма, "Тест выродился: по гр.17 остатка округления не возникло.");
            Assert.AreEqual(1, ТоваровСОтличием, "Остаток по гр.17 должен уходить ровно одному товару.");
            Assert.AreEqual(Итог, СуммаПослеТелескопа, "Сумма гр.17 по товарам должна сходиться с итогом строки в тенге.");
        }

        [TestMethod]
        public void ChargeNeverGoesNegative_WhenRemainderExceedsRecipientShare()
        {
            GTD GTD = LoadCaseDocument();
            TableCosts ТаблицаОТР = GTD.TableCosts;
            // The row is set to tenge, so the remainder below can compare Value with the shares
            // without converting it.
            ТаблицаОТР.TotalG17.CurrencyCode = "KZT";

            int ДоведенОстаток = 0;
            // Totals step from 0.01 to 1.00 tenge (кт = 7 gives 0.07). At such small totals the
            // remainder is about the size of a single share.
            for (int кт = 1; кт <= 100; кт++)
            {
                ТаблицаОТР.TotalG17.Value = кт / 100m;
                decimal[,] Было = ТаблицаОТР.CalcArray(false);
                decimal[,] Стало = ТаблицаОТР.CalcArray(true);

                decimal РаспределеноВДолях = 0m;
                for (int i = 0; i < GTD.Goodys.Count; i++)
                    РаспределеноВДолях += Было[i, 8];

                // Remainder = rounded total minus plain shares. A zero remainder means there is
                // nothing to place, so the total is skipped.
                decimal Остаток = RoundUtils.Round2(ТаблицаОТР.TotalG17.Value, 2, GTD.gA.Date) - РаспределеноВДолях;
                if (Остаток == 0m)
                    continue;

                ДоведенОстаток++;

                for (int i = 0; i < GTD.Goodys.Count; i++)
                {
                    // Every goody must stay at zero or above after the remainder is placed,
                    // including when the remainder is negative.
                    Assert.IsTrue(
                        Стало[i, 8] >= 0m,
                        $"Итог гр.17 = {ТаблицаОТР.TotalG17.Value}: у товара #{GTD.Goodys[i].GoodyNum} было {Было[i, 8]}, остаток {Остаток}, начисление ушло в минус ({Стало[i, 8]}).");
                }
            }

            // At least 11 of the 100 totals must produce a remainder, or the loop checked too
            // little.
            Assert.IsTrue(
                ДоведенОстаток > 10,
                $"Тест выродился: остаток возник лишь в {ДоведенОстаток} случаях из 100.");
        }

        /// <summary>
        /// Guards that the case file still has the shape the other tests rely on: edition 2, g45
        /// from g42, table allocation on row 15, the corner goody the most expensive, and row 15
        /// summing to its total.
        /// </summary>
        [TestMethod]
        public void CaseDocument_StillReproducesCornerCase()
        {
            GTD GTD = LoadCaseDocument();
            TableCosts ТаблицаОТР = GTD.TableCosts;

            Assert.AreEqual(2, GTD.Resolution, "Ожидается ДТ второй редакции.");
            Assert.AreEqual(CalcCostMode.AllocateByTotalInvoiceValue, ТаблицаОТР.CalcCostMode,
                "Ожидается расчет г.45 из г.42.");
            Assert.AreEqual(AllocationAlgorithm.Table, ТаблицаОТР.TotalG15.AllocationAlgorithm,
                "Ожидается табличное распределение по гр.15.");

            // Index of the goody with the largest g42.Count.
            int ИндексССамымДорогимТоваром = MaxG42Index(GTD);

            Assert.AreEqual(
                MostExpensiveGoodyNum,
                GTD.Goodys[ИндексССамымДорогимТоваром].GoodyNum,
                "Самым дорогим по г.42 должен оставаться товар 4.");

            Assert.AreEqual(
                0m,
                GTD.Goodys[ИндексССамымДорогимТоваром].TableCostG15,
                "И именно у него по гр.15 должен быть ноль - в этом весь угловой случай.");

            Assert.AreEqual(
                ТаблицаОТР.TotalG15.Value,
                GTD.Goodys.Sum(g => g.TableCostG15),
                "Сумма товарных гр.15 должна совпадать с итогом строки в валюте.");
        }

        #endregion

        #region вспомогательное

        /// <summary>
        /// Returns the first index holding the strictly largest g42.Count, so on a tie the earlier
        /// goody wins. With counts 5, 9, 9 it returns 1. An empty list returns 0.
        /// </summary>
        private static int MaxG42Index(GTD gtd)
        {
            int index = 0;
            for (int i = 1; i < gtd.Goodys.Count; i++)
            {
                if (gtd.Goodys[i].g42.Count > gtd.Goodys[index].g42.Count)
                    index = i;
            }

            return index;
        }

        /// <summary>
        /// A goody's net ОТР charges in tenge, without remainder: eleven added rows (13a through
        /// 19) minus four deducted rows (21, 22, 23 and Ex11).
        /// </summary>
        private static decimal OtrChargesInNationalCurrency(GTD gtd, GTDGoody goody)
        {
            TableCosts tableCosts = gtd.TableCosts;

            var returnValues = new[] {
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG13a, goody.TableCostG13a),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG13b, goody.TableCostG13b),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG14a, goody.TableCostG14a),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG14b, goody.TableCostG14b),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG14g, goody.TableCostG14g),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG14v, goody.TableCostG14v),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG15,  goody.TableCostG15),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG16, goody.TableCostG16),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG17,  goody.TableCostG17),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG18,  goody.TableCostG18),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG19,  goody.TableCostG19),
            };

            var removeValues = new[] {
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG21, goody.TableCostG21),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG22, goody.TableCostG22),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalG23, goody.TableCostG23),
                ExpectedChargeInNationalCurrency(gtd, tableCosts.TotalEx11, goody.TableCostEX11),
            };

            return returnValues.Sum() - removeValues.Sum();
        }

        /// <summary>
        /// Rows not allocated by table return the goody value unchanged. Table rows are converted
        /// from the row currency to tenge and rounded to two places for the declaration date.
        /// </summary>
        private static decimal ExpectedChargeInNationalCurrency(GTD gtd, TotalValue totalValue, decimal goodyValue)
        {
            if (totalValue.AllocationAlgorithm != AllocationAlgorithm.Table)
            {
                return goodyValue;
            }

            return RoundUtils.Round2(
                gtd.TableCosts.CurrencyList.Convert(totalValue.CurrencyCode, "KZT", goodyValue),
                2,
                gtd.gA.Date);
        }

        private GTD LoadCaseDocument()
        {
            string Path =System.IO.Path.Combine(BaseTest.fDocPath, CaseFile);
            // Fails with the full path if the deployed file is missing, rather than with a load
            // error.
            Assert.IsTrue(System.IO.File.Exists(Path), "File not found: " + Path);

            // A new GTD on every call, so tests never share document state.
            GTD GTD = new GTD(null, null);
            GTD.LoadFromFile(Path);
            return GTD;
        }

        #endregion
    }
}
