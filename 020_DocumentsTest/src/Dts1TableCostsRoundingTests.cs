/*
 * Checks how rounding residuals in the cost table are placed on goods in a DT (GTD) and in the
 * DTS-1 and DTS-2 forms built from it. Many tests load a fresh copy of the deployed document and
 * change Resolution, CalcCostMode or a global RoundProperty setting. They then run CalcArray,
 * RecalcGoodys, Assign or Allocate twice, once without the residual step and once with it, and
 * find the goods whose values changed. Private selectors apply each recipient rule to GoodyStub
 * values, so the index the library picked can be compared with the expected one. Allocation
 * helpers repeat the rounding in plain decimals to show that the grand total stays fixed while
 * cents move between goods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using UnitTests;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DocumentsTest {
    /// <summary>
    /// Тесты на эффект округления таблицы «Расходы по графам» для ДТ, ДТС-1 и ДТС-2.
    ///
    /// При распределении расходов по товарам результат по каждому товару округляется, поэтому
    /// сумма округленных значений может отличаться от итога на копейки. Остаток (дельта)
    /// отдается одному товару-получателю, выбор которого зависит от режима расчета.
    /// </summary>
    [TestClass]
    [DeploymentItem(@"TestDocuments\S60052A000006_2.0.22 Debug.xd3", "TestDocuments")]
    public class Dts1TableCostsRoundingTests : BaseDbTest {

        /// <summary>
        /// Проверяет режим округления таблицы расходов TableCostRoundMode = 3 для ДТС-1.
        ///
        /// AAA: Arrange — переключаем режим и грузим документ, Act — выполняем Assign для DTS-1,
        /// Assert — копейки сдвигаются между товарами, но общая сумма совпадает с ДТ.
        /// </summary>
        [TestMethod]
        public void Assign_FromGtd_ShiftsCentsBetweenGoods_ButKeepsTotal() {
            // The round mode is a global setting that every test in the process shares. The old
            // value is saved here and restored in finally, even when an assertion in the helper
            // throws, so later tests see the original mode.
            var oldMode = RoundProperty.TableCostRoundMode;
            try {
                // The helper never sets the mode itself and reads it only through the library, so
                // the mode has to be set before the call.
                RoundProperty.TableCostRoundMode = 3;
                Assign_FromGtd_ShiftsCentsBetweenGoods_ButKeepsTotal_InCurrentMode();
            } finally {
                RoundProperty.TableCostRoundMode = oldMode;
            }
        }

        /// <summary>
        /// Runs under whatever TableCostRoundMode is current. The public test wraps it so the
        /// global mode is always restored.
        /// </summary>
        private void Assign_FromGtd_ShiftsCentsBetweenGoods_ButKeepsTotal_InCurrentMode() {
            // A freshly loaded document keeps earlier changes to Resolution, CalcCostMode or goods
            // out of this comparison.
            var gtd = LoadCaseDocument();
            var dts = new BrokerDataClasses.DTS.DTS1(null, 1, false, null, null);

            // Assign fills the DTS-1 goods from the DT. The comparison below pairs goods by
            // position, so it relies on both lists keeping the same order.
            dts.Assign(gtd);

            // The DT's per-goody g45 is compared with the DTS-1's G25a, index by index.
            var gtdByWeights = gtd.Goodys.Select(g => g.g45).ToArray();
            var dtsByWeights = dts.Goodys.Select(g => g.G25a).ToArray();
            Assert.AreEqual(gtdByWeights.Length, dtsByWeights.Length, "Goods count mismatch between DT and DTS-1.");

            var diffGoodsCount = 0;
            var hasPositiveShift = false;
            var hasNegativeShift = false;
            decimal gtdTotal = 0m;
            decimal dtsTotal = 0m;
            // One pass collects the per-goody differences and both document totals, so the asserts
            // below need no second loop.
            for (var i = 0; i < gtdByWeights.Length; i++) {
                var diff = dtsByWeights[i] - gtdByWeights[i];
                if (diff != 0m) {
                    diffGoodsCount++;
                    if (diff > 0m) hasPositiveShift = true;
                    if (diff < 0m) hasNegativeShift = true;
                }
                gtdTotal += gtdByWeights[i];
                dtsTotal += dtsByWeights[i];
            }

            // When the totals are equal, the differences add up to zero. So at least one nonzero
            // difference already implies both a positive and a negative one, and the third
            // assertion states that outcome directly. Example: differences of +0.01, -0.01 and 0
            // pass all three checks.
            Assert.IsTrue(diffGoodsCount > 0, "Expected at least one per-goody mismatch for this corner-case document.");
            Assert.AreEqual(gtdTotal, dtsTotal, "Document total must stay equal even when cents are shifted between goods.");
            Assert.IsTrue(hasPositiveShift && hasNegativeShift, "Expected opposite-signed shifts across goods.");
        }

        /// <summary>
        /// Корнер-кейс на документе: текущая логика DT выбирает получателя разницы по
        /// максимальному весу (g35), а для DTS в режиме cm42to45 получатель выбирается по g42.
        ///
        /// AAA: Arrange — грузим реальный документ, Act — считаем два кандидата получателя,
        /// Assert — проверяем, что кандидаты расходятся.
        /// </summary>
        [TestMethod]
        public void DocumentCase_DeltaRecipient_ByWeightDiffersFromCm42To45() {
            var gtd = LoadCaseDocument();
            // GoodyStub takes g42.Count converted to decimal, then g45, then g35. This argument
            // order is not numeric and is easy to swap when new tests are added.
            var goods = gtd.Goodys.Select(g => new GoodyStub(Convert.ToDecimal(g.g42.Count), g.g45, g.g35)).ToList();

            // The outcome depends only on the data in the deployed file. If max g35 and max g42
            // fell on the same goody, the two indices would match and the assertion would fail.
            var currentDtRecipient = SelectCurrentDtRecipientByWeight(goods);
            var dtsRecipient = SelectDtsRecipient(goods, CalcCostMode.cm42to45);

            Assert.AreNotEqual(currentDtRecipient, dtsRecipient,
                "For this case document, current DT recipient (max g35) should differ from DTS cm42to45 recipient (max g42).");
        }

        /// <summary>
        /// Корнер-кейс 2: смена режима только по cm42to45/cm45to42.
        /// Отдельные проверки по документу не покрывают случай "режим поменяли на другой вариант расчета".
        /// </summary>
        [TestMethod]
        public void CornerCase_ModeSwitch_ChangesDtsRecipient_WhenMaxG42AndMaxG45Differ() {
            // G42 values of 900, 100 and 500 put the maximum at index 0. G45 values of 100, 900
            // and 500 put it at index 1. So the two modes must return different recipients.
            var goods = new List<GoodyStub> {
                new GoodyStub(900m, 100m, 10m), // max g42
                new GoodyStub(100m, 900m, 20m), // max g45
                new GoodyStub(500m, 500m, 30m)  // middle
            };

            // Both calls get the same list, so only the mode argument decides which column
            // SelectDtsRecipient compares.
            var recipientCm42to45 = SelectDtsRecipient(goods, CalcCostMode.cm42to45);
            var recipientCm45to42 = SelectDtsRecipient(goods, CalcCostMode.cm45to42);

            Assert.AreEqual(0, recipientCm42to45, "cm42to45 should pick max g42.");
            Assert.AreEqual(1, recipientCm45to42, "cm45to42 should pick max g45.");
            Assert.AreNotEqual(recipientCm42to45, recipientCm45to42, "Recipient changes when mode changes.");
        }

        /// <summary>
        /// Корнер-кейс 1: max g35/max g42/max g45 указывают на разных товаров.
        /// Проверяет, что legacy-логика DT, текущая weight-логика и DTS-логика могут выбрать разных получателей.
        /// </summary>
        [TestMethod]
        public void CornerCase_CurrentVsLegacyVsDtsRecipients_CanAllDiffer() {
            // Trace: G35 values 900, 100, 200 give index 0 under the >= rule. G42 values 100, 900,
            // 200 give index 1. The legacy rule returns Count - 1, which is 2. Three distinct
            // indices show that the rules are independent.
            var goods = new List<GoodyStub> {
                new GoodyStub(100m, 200m, 900m), // max g35
                new GoodyStub(900m, 500m, 100m), // max g42
                new GoodyStub(200m, 100m, 200m)  // last
            };

            var currentDtRecipient = SelectCurrentDtRecipientByWeight(goods);
            var dtsRecipient = SelectDtsRecipient(goods, CalcCostMode.cm42to45);
            var legacyRecipient = SelectLegacyDtRecipient(goods);

            Assert.AreEqual(0, currentDtRecipient);
            Assert.AreEqual(1, dtsRecipient);
            Assert.AreEqual(2, legacyRecipient);
        }

        /// <summary>
        /// Корнер-кейс 3: tie по весу (первый/последний максимум).
        /// Current DT-логика (`>=`) выбирает последний максимум, DTS-логика (`>`) — первый.
        /// </summary>
        [TestMethod]
        public void CornerCase_TieHandling_IsDifferent_BetweenCurrentDtAndDts() {
            // Trace for ties: G35 is 500, 300, 500. The >= rule moves to index 2 when 500 >= 500.
            // G42 is 100, 100, 50, and the strict > rule never moves off index 0.
            var goods = new List<GoodyStub> {
                new GoodyStub(100m, 100m, 500m), // first max by weight
                new GoodyStub(100m, 100m, 300m), // middle
                new GoodyStub(50m, 50m, 500m)    // last max by weight
            };

            var currentDtRecipient = SelectCurrentDtRecipientByWeight(goods);
            var dtsRecipient = SelectDtsRecipient(goods, CalcCostMode.cm42to45);

            Assert.AreEqual(2, currentDtRecipient, "Current DT logic keeps last max by weight (aggregate tie behavior).");
            Assert.AreEqual(0, dtsRecipient, "DTS cm42to45 keeps first max by g42 ('>' comparison).");
            Assert.AreNotEqual(currentDtRecipient, dtsRecipient);
        }

        /// <summary>
        /// Корнер-кейс: итоговая точность по сумме сохраняется, но распределение между товарам
        /// меняется в зависимости от выбранного получателя.
        ///
        /// AAA: Arrange — выбираем матрицу изменения по колонкам, Act — применяем и сворачиваем по строкам,
        /// Assert — проверяем, что сумма по колонкам та же, но распределение между строками разное.
        /// </summary>
        [TestMethod]
        public void CornerCase_MultiColumnDeltas_KeepTotalButChangePerGoodyDependingOnRecipient() {
            // Column sums are 9.99, 19.98 and -5.00. Against the targets 10.00, 20.00 and -5.00,
            // the gaps are +0.01, +0.02 and 0. So the recipient row gains 0.03 in total.
            var allocated = new decimal[,] {
                { 3.33m, 6.66m, -1.67m },
                { 3.33m, 6.66m, -1.67m },
                { 3.33m, 6.66m, -1.66m },
            };

            var targetColumnTotals = new decimal[] { 10.00m, 20.00m, -5.00m };

            // The same input matrix is passed twice. This relies on
            // ApplyColumnDeltasAndCollapseRows working on a copy, so the second call starts from
            // the original values.
            var recipientRow0 = ApplyColumnDeltasAndCollapseRows(allocated, targetColumnTotals, 0);
            var recipientRow2 = ApplyColumnDeltasAndCollapseRows(allocated, targetColumnTotals, 2);

            // Row sums before adjustment are 8.32, 8.32 and 8.33. With recipient 0 they become
            // 8.35, 8.32, 8.33, and with recipient 2 they become 8.32, 8.32, 8.36. Both sum to
            // 25.00.
            Assert.AreEqual(recipientRow0.Sum(), recipientRow2.Sum(), "Total across goods must stay unchanged regardless of recipient.");

            var changedGoods = 0;
            for (var i = 0; i < recipientRow0.Length; i++) {
                if (recipientRow0[i] != recipientRow2[i]) changedGoods++;
            }

            // In that trace rows 0 and 2 differ and row 1 stays at 8.32, so exactly two goods
            // change.
            Assert.IsTrue(changedGoods >= 2, "Changing recipient must redistribute cents between goods while preserving total.");
        }

        /// <summary>
        /// Real DT decision path: with Resolution=2, CalcArray(true) places all rounding residuals
        /// on the goody selected by the calc mode (cm42to45 -> max g42, cm45to42 -> max g45).
        /// </summary>
        [TestMethod]
        public void CalcArray_DeltaRecipient_Follows_ModeSpecificMaximum_OnRealDocument() {
            var gtd = LoadCaseDocument();
            // Resolution and CalcCostMode are set on the freshly loaded document before any
            // CalcArray call, so both matrices are computed under the same settings.
            gtd.Resolution = 2;
            gtd.TableCosts.CalcCostMode = CalcCostMode.cm42to45;

            // The two calls differ only in the flag, so a row that changes between them is where
            // the residual went. FindSingleChangedRow also fails the test if no row changed or if
            // more than one did.
            var before = gtd.TableCosts.CalcArray(false);
            var after = gtd.TableCosts.CalcArray(true);
            var actualRecipient = FindSingleChangedRow(before, after);

            // The expected index comes from the document's own goods, using the same rule as the
            // synthetic tests. So the library is checked against that rule rather than a fixed
            // index.
            var expectedRecipient = SelectDtsRecipient(gtd.Goodys.Select(g => new GoodyStub(Convert.ToDecimal(g.g42.Count), g.g45, g.g35)).ToList(), CalcCostMode.cm42to45);
            Assert.AreEqual(expectedRecipient, actualRecipient, "For cm42to45, CalcArray(true) should place all rounding residuals to goody with max g42.");

            // Both matrices are computed again after the mode switch, so this second comparison
            // uses only cm45to42 results.
            gtd.TableCosts.CalcCostMode = CalcCostMode.cm45to42;
            var before2 = gtd.TableCosts.CalcArray(false);
            var after2 = gtd.TableCosts.CalcArray(true);
            var actualRecipient2 = FindSingleChangedRow(before2, after2);
            var expectedRecipient2 = SelectDtsRecipient(gtd.Goodys.Select(g => new GoodyStub(Convert.ToDecimal(g.g42.Count), g.g45, g.g35)).ToList(), CalcCostMode.cm45to42);
            Assert.AreEqual(expectedRecipient2, actualRecipient2, "For cm45to42, CalcArray(true) should place all rounding residuals to goody with max g45.");
        }

        /// <summary>
        /// Regression for real DT recalculation path:
        /// `TableCosts.RecalcGoodys()` should place residuals on the recipient chosen by
        /// `SelectDtsRecipient(cmMode)` (cm42to45 -> max g42, cm45to42 -> max g45).
        /// </summary>
        [TestMethod]
        public void RecalcGoodys_DeltaRecipient_FollowsCalcModeRule_OnRealDocument() {
            var gtd = LoadCaseDocument();
            gtd.Resolution = 2;

            // The stub list is built before RecalcGoodys runs, so the expected recipients come
            // from the goods' values as loaded.
            var goodsStub = gtd.Goodys.Select(g => new GoodyStub(Convert.ToDecimal(g.g42.Count), g.g45, g.g35)).ToList();

            gtd.TableCosts.CalcCostMode = CalcCostMode.cm42to45;
            // Here 'before' comes from CalcArray(false), while 'after' is read back from the
            // goods' TableCost fields. The layout written by CaptureDtTableCostMatrix must
            // therefore match the one CalcArray returns, cell for cell.
            var before = gtd.TableCosts.CalcArray(false);
            gtd.TableCosts.RecalcGoodys();
            var after = CaptureDtTableCostMatrix(gtd);

            var actualRecipient = FindSingleChangedRow(before, after);
            var expectedRecipient = SelectDtsRecipient(goodsStub, CalcCostMode.cm42to45);
            // The legacy recipient is computed only for the guard below. That guard needs this
            // document to put max g42 and max g35 on different goods.
            var legacyRecipient = SelectCurrentDtRecipientByWeight(goodsStub);

            Assert.AreEqual(expectedRecipient, actualRecipient, "DT RecalcGoodys should place residuals by calc-mode recipient (cm42to45 -> max g42).");
            Assert.AreNotEqual(legacyRecipient, actualRecipient, "Regression guard: recipient must not follow legacy max gross-weight rule.");
        }

        /// <summary>
        /// Complementary real-document recalculation check for cm45to42:
        /// `TableCosts.RecalcGoodys()` should follow max(g45) recipient rule.
        /// </summary>
        [TestMethod]
        public void RecalcGoodys_DeltaRecipient_FollowsCalcModeRule_Cm45To42_OnRealDocument() {
            var gtd = LoadCaseDocument();
            gtd.Resolution = 2;

            var goodsStub = gtd.Goodys.Select(g => new GoodyStub(Convert.ToDecimal(g.g42.Count), g.g45, g.g35)).ToList();

            gtd.TableCosts.CalcCostMode = CalcCostMode.cm45to42;
            // The uncorrected matrix is taken under cm45to42 before RecalcGoodys, so both sides of
            // the comparison use the same mode.
            var before = gtd.TableCosts.CalcArray(false);
            gtd.TableCosts.RecalcGoodys();
            var after = CaptureDtTableCostMatrix(gtd);

            // The single changed row must be the first goody with the largest G45 and must differ
            // from the last goody with the largest G35.
            var actualRecipient = FindSingleChangedRow(before, after);
            var expectedRecipient = SelectDtsRecipient(goodsStub, CalcCostMode.cm45to42);
            var legacyRecipient = SelectCurrentDtRecipientByWeight(goodsStub);

            Assert.AreEqual(expectedRecipient, actualRecipient, "DT RecalcGoodys should place residuals by calc-mode recipient (cm45to42 -> max g45).");
            Assert.AreNotEqual(legacyRecipient, actualRecipient, "Regression guard: recipient must not follow legacy max gross-weight rule.");
        }

        /// <summary>
        /// Negative/regression case for legacy path:
        /// with Resolution=1 distribution remains legacy max-weight based,
        /// regardless of selected cm42to45/cm45to42 mode.
        /// </summary>
        [TestMethod]
        public void CalcArray_DeltaRecipient_FallsBackToWeight_OnResolution1() {
            var gtd = LoadCaseDocument();
            // With Resolution 1 the expected recipient follows the G35 rule. It is computed once
            // because the same goody is expected under both calc modes.
            gtd.Resolution = 1;

            var goodsStub = gtd.Goodys.Select(g => new GoodyStub(Convert.ToDecimal(g.g42.Count), g.g45, g.g35)).ToList();
            var expectedRecipient = SelectCurrentDtRecipientByWeight(goodsStub);

            gtd.TableCosts.CalcCostMode = CalcCostMode.cm42to45;
            var before = gtd.TableCosts.CalcArray(false);
            var after = gtd.TableCosts.CalcArray(true);
            var actualRecipient = FindSingleChangedRow(before, after);
            // A mismatch here would mean the calc mode leaked into the Resolution 1 path.
            Assert.AreEqual(expectedRecipient, actualRecipient, "For Resolution1, CalcArray(true) should place residual on max g35 goody in cm42to45.");

            gtd.TableCosts.CalcCostMode = CalcCostMode.cm45to42;
            var before2 = gtd.TableCosts.CalcArray(false);
            var after2 = gtd.TableCosts.CalcArray(true);
            var actualRecipient2 = FindSingleChangedRow(before2, after2);
            // The same expected index is reused on purpose, because switching the mode must not
            // move the residual.
            Assert.AreEqual(expectedRecipient, actualRecipient2, "For Resolution1, CalcArray(true) should place residual on max g35 goody in cm45to42.");
        }

        /// <summary>
        /// Same negative/regression case on recalculation layer:
        /// with Resolution=1, RecalcGoodys must keep legacy max-weight recipient.
        /// </summary>
        [TestMethod]
        public void RecalcGoodys_DeltaRecipient_FallsBackToWeight_OnResolution1() {
            var gtd = LoadCaseDocument();
            gtd.Resolution = 1;

            var goodsStub = gtd.Goodys.Select(g => new GoodyStub(Convert.ToDecimal(g.g42.Count), g.g45, g.g35)).ToList();
            var expectedRecipient = SelectCurrentDtRecipientByWeight(goodsStub);

            gtd.TableCosts.CalcCostMode = CalcCostMode.cm42to45;
            var before = gtd.TableCosts.CalcArray(false);
            // RecalcGoodys writes its results onto the goods. The 'after' matrix is read back from
            // them, and 'before' is the uncorrected CalcArray output under the same settings.
            gtd.TableCosts.RecalcGoodys();
            var after = CaptureDtTableCostMatrix(gtd);
            var actualRecipient = FindSingleChangedRow(before, after);

            Assert.AreEqual(expectedRecipient, actualRecipient, "For Resolution1, RecalcGoodys should keep legacy residual recipient by max g35.");
        }

        /// <summary>
        /// Negative/regression case for Resolution=0:
        /// distribution falls back to legacy max-weight path in both calc modes.
        /// </summary>
        [TestMethod]
        public void CalcArray_DeltaRecipient_FallsBackToWeight_OnResolutionNone() {
            var gtd = LoadCaseDocument();
            // Resolution 0 is the third setting. Like 1, it is expected to ignore the calc mode
            // and use the G35 rule.
            gtd.Resolution = 0;

            var goodsStub = gtd.Goodys.Select(g => new GoodyStub(Convert.ToDecimal(g.g42.Count), g.g45, g.g35)).ToList();
            var expectedRecipient = SelectCurrentDtRecipientByWeight(goodsStub);

            gtd.TableCosts.CalcCostMode = CalcCostMode.cm42to45;
            var before = gtd.TableCosts.CalcArray(false);
            var after = gtd.TableCosts.CalcArray(true);
            var actualRecipient = FindSingleChangedRow(before, after);
            // The expected index is computed before either mode is set. It comes only from G35 and
            // does not depend on CalcCostMode.
            Assert.AreEqual(expectedRecipient, actualRecipient, "For Resolution=None, CalcArray(true) should place residual on max g35 goody in cm42to45.");

            gtd.TableCosts.CalcCostMode = CalcCostMode.cm45to42;
            var before2 = gtd.TableCosts.CalcArray(false);
            var after2 = gtd.TableCosts.CalcArray(true);
            var actualRecipient2 = FindSingleChangedRow(before2, after2);
            Assert.AreEqual(expectedRecipient, actualRecipient2, "For Resolution=None, CalcArray(true) should place residual on max g35 goody in cm45to42.");
        }

        /// <summary>
        /// Negative/regression case: explicit app property false does not block deltas by itself.
        /// Value is effectively read-only for current implementation (forced false), but CalcArray still applies deltas.
        /// </summary>
        [TestMethod]
        public void CalcArray_DisableDeltaTableCosts_IsReadOnlyFalse_DeltaStillApplies() {
            var gtd = LoadCaseDocument();
            gtd.Resolution = 2;
            gtd.TableCosts.CalcCostMode = CalcCostMode.cm42to45;

            // This pins the property's current value. If it ever reads true, the test stops here
            // before reaching the delta check.
            Assert.IsFalse(RoundProperty.DisableDeltaTableCosts,
                "Current implementation keeps DisableDeltaTableCosts hardcoded to false.");

            var before = gtd.TableCosts.CalcArray(false);
            var after = gtd.TableCosts.CalcArray(true);
            // Only the presence of a change is checked, not a single recipient, so FindChangedRows
            // is used because it accepts any count.
            Assert.IsTrue(FindChangedRows(before, after).Count > 0,
                "With DisableDeltaTableCosts=false, CalcArray(true) should distribute residuals.");
        }

        /// <summary>
        /// DTS-2 (method 61 path) regression: residual should be always placed on goody with max g45,
        /// regardless of UI calc mode flag.
        /// </summary>
        [TestMethod]
        public void Dts2Allocate_AddCents_SendsResidualToMaxG45Goody() {
            var gtd = LoadCaseDocument();
            var goods = gtd.Goodys.Select(g => new GoodyStub(Convert.ToDecimal(g.g42.Count), g.g45, g.g35)).ToList();
            // The DTS-2 is built from the same loaded document, so its goods line up by index with
            // the stub list above.
            var dts = CreateMethod61Dts2FromGtd(gtd);
            // The test treats AgentBonus under tc.Goods as the total that Allocate spreads across
            // the goods of dts. The captured per-goody values are read from dts after each
            // Allocate call.
            var tc = new BrokerDataClasses.DTS2.TableCosts(dts);

            // Raising the total by 0.05 lets a rounding residual arise. FindSingleChangedIndex
            // below fails if Allocate(true) then changes no goody or more than one.
            tc.Goods.DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.AgentBonus += 0.05m;
            // Allocate(false) runs first so its per-goody values can be captured before the
            // residual step. Allocate(true) then runs on the same total.
            tc.Allocate(false);
            var valuesWithoutCents = CaptureDts2Method61AgentBonus(dts);
            tc.Allocate(true);
            var valuesWithCents = CaptureDts2Method61AgentBonus(dts);

            var changedIdx = FindSingleChangedIndex(valuesWithoutCents, valuesWithCents);
            // cm45to42 is passed only so that SelectDtsRecipient picks the first goody with the
            // largest G45. No calc mode is set on the DTS-2 here.
            var expectedRecipient = SelectDtsRecipient(goods, CalcCostMode.cm45to42);
            Assert.AreEqual(expectedRecipient, changedIdx, "DTS-2 addCents should always place residual on goody with max g45.");

            // The total is read after both Allocate calls. Decimal addition is exact, so the
            // captured values must sum to it to the cent.
            var expectedTotal = tc.Goods.DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.AgentBonus;
            var actualSum = valuesWithCents.Sum();
            Assert.AreEqual(expectedTotal, actualSum, "After addCents=true, distributed values must exactly match DTS-2 total field.");
        }

        /// <summary>
        /// DTS-2 regression: recipient must not depend on selected allocation algorithm.
        /// Changing allocation algorithm may change per-goody outputs, but residual recipient stays max g45.
        /// </summary>
        [TestMethod]
        public void Dts2Allocate_RecipientDoesNotDependOnAllocationAlgorithm() {
            var gtd = LoadCaseDocument();
            var goods = gtd.Goodys.Select(g => new GoodyStub(Convert.ToDecimal(g.g42.Count), g.g45, g.g35)).ToList();
            var dts = CreateMethod61Dts2FromGtd(gtd);
            var tc = new BrokerDataClasses.DTS2.TableCosts(dts);

            // The entry at index 4 of tc.List gets WeightBrutto before any allocation, so every
            // pass of the loop below runs with that algorithm.
            var listA = tc.List[4];
            listA.AllocationAlgorithm = BrokerDataClasses.DTS2.AllocationAlgorithm.WeightBrutto;

            // The base is read once. Each pass sets AgentBonus to base plus delta, so deltas do
            // not pile up across passes.
            var baseAgentBonus = tc.Goods.DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.AgentBonus;
            int residualIdx = -1;
            // delta = 0.01 ... 1.00: search for a case where the residual lands on exactly one goody.
            for (decimal delta = 0.01m; delta <= 1.00m; delta += 0.01m) {
                // Decimal steps of 0.01 are exact, so the loop makes at most 100 passes, from 0.01
                // up to and including 1.00.
                tc.Goods.DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.AgentBonus = baseAgentBonus + delta;
                tc.Allocate(false);
                var valuesWithoutCents = CaptureDts2Method61AgentBonus(dts);
                tc.Allocate(true);
                var valuesWithCents = CaptureDts2Method61AgentBonus(dts);
                var changedIndices = FindChangedIndices(valuesWithoutCents, valuesWithCents);
                // Passes where no goody changes, or where several goods change, are skipped. The
                // first pass with exactly one changed goody fixes the recipient.
                if (changedIndices.Count == 1) {
                    residualIdx = changedIndices[0];
                    break;
                }
            }
            // The value stays -1 only if none of the 100 totals produced a change on a single
            // goody.
            Assert.AreNotEqual(-1, residualIdx, "Could not produce a rounding residual for AgentBonus in range [+0.01; +1.00].");

            var expectedRecipient = SelectDtsRecipient(goods, CalcCostMode.cm45to42);
            Assert.AreEqual(expectedRecipient, residualIdx,
                "In DTS-2, residual recipient is max g45 even when allocation algorithm switches (e.g. to WeightBrutto).");
        }

        /// <summary>
        /// Scenario: cm42to45. Recipient by g42 differs from recipient by weight.
        /// </summary>
        [TestMethod]
        public void Scenario1_Cm42to45_G42RecipientDiffersFromWeightRecipient() {
            // G42 is 101, 100, 100, so the DTS rule picks index 0. G35 is 1, 10, 2, so the >= rule
            // moves to index 1 and stays there because 2 is less than 10.
            var goods = new List<GoodyStub> {
                new GoodyStub(101.00m, 101000m, 1m),
                new GoodyStub(100.00m, 100000m, 10m),
                new GoodyStub(100.00m, 100000m, 2m)
            };

            var expectedDtsRecipient = SelectDtsRecipient(goods, CalcCostMode.cm42to45);
            var expectedCurrentDtRecipient = SelectCurrentDtRecipientByWeight(goods);
            Assert.AreEqual(0, expectedDtsRecipient, "DTS/calc-array recipient must be max g42 (goody #1).");
            Assert.AreEqual(1, expectedCurrentDtRecipient, "Current DT recalculation recipient must be max g35 (goody #2).");

            var base42 = goods.Select(g => g.G42).ToList();
            // Over bases of 101, 100 and 100, 7.00 rounds to 2.35, 2.33 and 2.33, which sum to
            // 7.01. The -0.01 residual gives 2.34, 2.33, 2.33 for the DTS recipient and 2.35,
            // 2.32, 2.33 for the DT recipient.
            var dtsAllocated = AllocateSingleLineWithRecipient(7.00m, base42, expectedDtsRecipient);
            var dtAllocated = AllocateSingleLineWithRecipient(7.00m, base42, expectedCurrentDtRecipient);

            Assert.AreEqual(7.00m, dtsAllocated.Sum(), "DTS total must be preserved.");
            Assert.AreEqual(7.00m, dtAllocated.Sum(), "DT total must be preserved.");
            // Per the trace, goods 0 and 1 differ between the two results, while goody 2 stays at
            // 2.33 in both.
            Assert.AreNotEqual(dtsAllocated[0], dtAllocated[0], "Per-goody value must differ because recipient differs.");
            Assert.AreNotEqual(dtsAllocated[1], dtAllocated[1], "Per-goody value must differ because recipient differs.");
        }

        /// <summary>
        /// Scenario: tie by g42/g35. Many equal rows.
        /// First max by g42 and last max by current DT logic (by weight) differ.
        /// </summary>
        [TestMethod]
        public void Scenario2_TieCase_FirstMaxG42VsLastMaxG35() {
            // G42 ties at 101 on indices 0 and 1, and the strict > rule keeps index 0. G35 ties at
            // 500 on indices 0 and 2, and the >= rule ends on index 2.
            var goods = new List<GoodyStub> {
                new GoodyStub(101.00m, 101000m, 500m),
                new GoodyStub(101.00m, 100000m, 300m),
                new GoodyStub(50.00m, 100000m, 500m)
            };

            var expectedDtsRecipient = SelectDtsRecipient(goods, CalcCostMode.cm42to45);
            var expectedCurrentDtRecipient = SelectCurrentDtRecipientByWeight(goods);
            Assert.AreEqual(0, expectedDtsRecipient, "Tie by g42 should keep first max goody.");
            Assert.AreEqual(2, expectedCurrentDtRecipient, "Tie by g35 should keep last max goody in current DT logic.");

            var base42 = goods.Select(g => g.G42).ToList();
            // Over bases of 101, 101 and 50 (sum 252), 7.00 rounds to 2.81, 2.81 and 1.39, which
            // sum to 7.01. The DTS recipient result is 2.80, 2.81, 1.39, and the DT recipient
            // result is 2.81, 2.81, 1.38.
            var dtsAllocated = AllocateSingleLineWithRecipient(7.00m, base42, expectedDtsRecipient);
            var dtAllocated = AllocateSingleLineWithRecipient(7.00m, base42, expectedCurrentDtRecipient);

            Assert.AreEqual(7.00m, dtsAllocated.Sum(), "DTS total must be preserved.");
            Assert.AreEqual(7.00m, dtAllocated.Sum(), "DT total must be preserved.");
            Assert.AreNotEqual(dtsAllocated[0], dtAllocated[0], "Tie-case must shift delta to a different goody.");
            Assert.AreNotEqual(dtsAllocated[2], dtAllocated[2], "Tie-case must shift delta to a different goody.");
        }

        /// <summary>
        /// Scenario: cm45to42. Recipient by g45 differs from recipient by weight.
        /// </summary>
        [TestMethod]
        public void Scenario3_Cm45to42_G45RecipientDiffersFromWeightRecipient() {
            // The G45 values of 101000, 100000 and 100000 have the same ratios as the G42 values
            // in Scenario1, so the rounding trace is identical. Only the ranking column changes.
            var goods = new List<GoodyStub> {
                new GoodyStub(101.00m, 101000m, 1m),
                new GoodyStub(100.00m, 100000m, 10m),
                new GoodyStub(100.00m, 100000m, 2m)
            };

            var expectedDtsRecipient = SelectDtsRecipient(goods, CalcCostMode.cm45to42);
            var expectedCurrentDtRecipient = SelectCurrentDtRecipientByWeight(goods);
            Assert.AreEqual(0, expectedDtsRecipient, "CalcArray/DTS2-like recipient for cm45to42 must be max g45 (goody #1).");
            Assert.AreEqual(1, expectedCurrentDtRecipient, "Current DT recalculation recipient must be max g35 (goody #2).");

            var base45 = goods.Select(g => g.G45).ToList();
            // G45 shares round to 2.35, 2.33 and 2.33, and the -0.01 residual lands on index 0 for
            // the DTS rule and on index 1 for the DT rule.
            var dtsAllocated = AllocateSingleLineWithRecipient(7.00m, base45, expectedDtsRecipient);
            var dtAllocated = AllocateSingleLineWithRecipient(7.00m, base45, expectedCurrentDtRecipient);

            Assert.AreEqual(7.00m, dtsAllocated.Sum(), "DTS total must be preserved.");
            Assert.AreEqual(7.00m, dtAllocated.Sum(), "DT total must be preserved.");
            Assert.AreNotEqual(dtsAllocated[0], dtAllocated[0], "Per-goody value must differ because recipient differs.");
            Assert.AreNotEqual(dtsAllocated[1], dtAllocated[1], "Per-goody value must differ because recipient differs.");
        }

        /// <summary>
        /// Corner case #4: many rows, each row may produce its own rounding residual.
        /// With recipient by g42 all residuals are grouped on one goody; with recipient by weight they
        /// stay on other goods and accumulate to several cents there.
        /// Grand total remains equal in both modes.
        /// </summary>
        [TestMethod]
        public void Scenario4_MultiRows_AccumulateSeveralCents_OnSingleRecipient() {
            // These are the same goods as in Scenario1, so the recipients are index 0 for the DTS
            // rule and index 1 for the DT rule.
            var goods = new List<GoodyStub> {
                new GoodyStub(101.00m, 101000m, 1m),
                new GoodyStub(100.00m, 100000m, 10m),
                new GoodyStub(100.00m, 100000m, 2m)
            };

            var expectedDtsRecipient = SelectDtsRecipient(goods, CalcCostMode.cm42to45);
            var expectedCurrentDtRecipient = SelectCurrentDtRecipientByWeight(goods);

            // Three rows use G42 as the base and two use G35, so only some rows leave a residual.
            var rowBases = new[] {
                // row variants with different distribution bases
                goods.Select(g => g.G42).ToArray(),
                goods.Select(g => g.G42).ToArray(),
                goods.Select(g => g.G35).ToArray(),
                goods.Select(g => g.G35).ToArray(),
                goods.Select(g => g.G42).ToArray()
            };

            var dtsTotals = new decimal[goods.Count];
            var dtTotals = new decimal[goods.Count];
            decimal anyRowResidual = 0m;

            foreach (var bases in rowBases) {
                // Each G42 row rounds to 2.35, 2.33 and 2.33, leaving a delta of -0.01. Each G35
                // row (1, 10, 2 over 13) rounds to 0.54, 5.38 and 1.08, which sum to exactly 7.00
                // with no delta.
                var baseRounded = AllocateRoundedWithoutDelta(7.00m, bases);
                var rowDelta = 7.00m - baseRounded.Sum();
                // Absolute values are summed so a negative residual still counts. Here the three
                // G42 rows give 0.03.
                anyRowResidual += Math.Abs(rowDelta);

                // Cloning keeps baseRounded intact, so both recipient strategies start from the
                // same rounded row.
                var dtsRow = (decimal[])baseRounded.Clone();
                dtsRow[expectedDtsRecipient] += rowDelta;
                var dtRow = (decimal[])baseRounded.Clone();
                dtRow[expectedCurrentDtRecipient] += rowDelta;

                for (var i = 0; i < goods.Count; i++) {
                    dtsTotals[i] += dtsRow[i];
                    dtTotals[i] += dtRow[i];
                }
            }

            Assert.IsTrue(anyRowResidual >= 0.01m, "At least one row should produce non-zero rounding residual.");
            Assert.AreEqual(dtsTotals.Sum(), dtTotals.Sum(), "Grand total must stay equal regardless of recipient strategy.");
            // Goody 0 totals 8.10 under the DTS rule and 8.13 under the DT rule. The three -0.01
            // residuals land on different goods, so the gap at index 0 is 0.03.
            Assert.IsTrue(Math.Abs(dtsTotals[expectedDtsRecipient] - dtTotals[expectedDtsRecipient]) >= 0.01m,
                "Several rows should accumulate visible cents on different recipient goods.");
        }

        /// <summary>
        /// Positive guard for the matching path: TNVED null in DT and empty string in DTS-1 keep document as actual.
        /// </summary>
        [TestMethod]
        public void CheckActualDTS_Dts1_Tnved_NullAndEmpty_AreEqual() {
            var gtd = LoadCaseDocument();
            // Goody 0 is edited below, so the document must have at least one goody for the test
            // to mean anything.
            Assert.IsTrue(gtd.Goodys.Count > 0, "Test document must contain at least one goody.");

            // g33 of the first goody is cleared before Assign, so the DTS-1 is filled from a null
            // value in the DT.
            gtd.Goodys[0].g33 = null;

            var dts = new BrokerDataClasses.DTS.DTS1(null, 1, false, null, null);
            dts.Assign(gtd);
            // Only the DTS-1 side is then set to an empty string. This is the only edit made after
            // Assign, so null versus empty is the difference under test.
            dts.Goodys[0].TNVED = string.Empty;

            Assert.IsTrue(dts.CheckActualDTS(gtd), "For DTS-1 actuality check, TNVED null and empty string must be treated as equal.");
        }

        /// <summary>
        /// Positive guard for DTS-2: TNVED null in DT and empty string in DTS-2 keep document as actual.
        /// </summary>
        [TestMethod]
        public void CheckActualDTS_Dts2_Tnved_NullAndEmpty_AreEqual() {
            var gtd = LoadCaseDocument();
            Assert.IsTrue(gtd.Goodys.Count > 0, "Test document must contain at least one goody.");
            // The value is cleared before CreateMethod61Dts2FromGtd, so its Assign sees the null
            // value.
            gtd.Goodys[0].g33 = null;

            var dts = CreateMethod61Dts2FromGtd(gtd);
            // The first entry of DTSout_CUGoodsCustomsCost is paired with the first DT goody.
            dts.DTSout_CUGoodsCustomsCost[0].GoodsTNVEDCode = string.Empty;

            // No DT is passed to CheckActualDTS here; the DTS-2 was built with DT set to gtd in
            // its initializer.
            Assert.IsTrue(dts.CheckActualDTS(), "For DTS-2 actuality check, TNVED null and empty string must be treated as equal.");
        }
        /// <summary>
        /// AAA: Arrange — собираем DTS-2 метода 61 из DT при отключенном DtsCustomsValueFromXmlData.
        /// Act — берем таблицу расходов DT.
        /// Assert — сверяем по каждому товару метод, 11a(1), таможенную стоимость и каждое поле метода 61 с графами DT.
        /// </summary>
        [TestMethod]
        [DeploymentItem(@"TestDocuments\G47\dts_r2_calculation_differences_with_dt.xd3", @"TestDocuments\G47")]
        public void RealDocument_RecreateDts2Method61_MatchesDtTableCostsAndCustomsValues() {
            // DtsCustomsValueFromXmlData is global, so it is saved, set to false for the run, and
            // restored in finally even if an assertion throws.
            var oldMode = RoundProperty.DtsCustomsValueFromXmlData;
            try {
                RoundProperty.DtsCustomsValueFromXmlData = false;
                RealDocument_RecreateDts2Method61_MatchesDtTableCostsAndCustomsValues_InCurrentMode();
            } finally {
                RoundProperty.DtsCustomsValueFromXmlData = oldMode;
            }
        }

        private void RealDocument_RecreateDts2Method61_MatchesDtTableCostsAndCustomsValues_InCurrentMode() {
            // The method's DeploymentItem copies this file into a G47 subfolder, so the path must
            // include that folder.
            var fileName = Path.Combine(fDocPath, "G47", "dts_r2_calculation_differences_with_dt.xd3");
            Assert.IsTrue(File.Exists(fileName), "File not found: " + fileName);

            var gtd = new GTD(null, null);
            gtd.LoadFromFile(fileName);

            // The DTS-2 is rebuilt from the loaded DT while DtsCustomsValueFromXmlData is false.
            var dts2 = CreateMethod61Dts2FromGtd(gtd);

            // Every expected value below comes from this DT cost table or from the DT goods. Every
            // actual value comes from the rebuilt DTS-2.
            var tc = gtd.TableCosts;

            // Goods are paired by index in the loop, so the counts must match first.
            Assert.AreEqual(gtd.Goodys.Count, dts2.DTSout_CUGoodsCustomsCost.Count, "Goods count mismatch between DT and rebuilt DTS-2.");

            for (var goodIndex = 0; goodIndex < gtd.Goodys.Count; goodIndex++) {
                var dtGoody = gtd.Goodys[goodIndex];
                var goodyCost = dts2.DTSout_CUGoodsCustomsCost[goodIndex];
                var additional = goodyCost.DTS_CUCustomsCostCalculation.DTSMethod1;

                // Codes are compared as strings, so "6" and "1" must match exactly as stored.
                Assert.AreEqual("6", goodyCost.MethodNumberCode, "Goody #" + dtGoody.GoodyNum + ": expected method 6.");
                Assert.AreEqual("1", goodyCost.BaseMethodNumberCode, "Goody #" + dtGoody.GoodyNum + ": expected base method 1.");

                // For a total goody, the expected 11a(1) is the sum of g42.Count over the
                // ListGoodys entries whose TotalGoodyID equals its ID. Every other goody uses its
                // own g42.Count.
                Assert.AreEqual(
                    dtGoody.IsTotalGoody
                        ? gtd.ListGoodys.Where(s => s.TotalGoodyID == dtGoody.ID).Sum(s => s.g42.Count)
                        : dtGoody.g42.Count,
                    additional.Method1CalculationBasis.DealCurrencyAmount,
                    "Goody #" + dtGoody.GoodyNum + ": 11a(1) must match DT invoice amount.");

                Assert.AreEqual(
                    dtGoody.g45,
                    goodyCost.NationalDeclaredCustomsCost,
                    "Goody #" + dtGoody.GoodyNum + ": DTS-2 national customs value must match DT g45.");

                // A zero USD rate gives an expected 0 instead of a division. Otherwise g45 is
                // divided by the rate and rounded by Round2 to 2 places, using the DT date.
                Assert.AreEqual(
                    dts2.USDRate == 0m ? 0m : RoundUtils.Round2(dtGoody.g45 / dts2.USDRate, 2, gtd.gA.Date),
                    goodyCost.DollarDeclaredCustomsCost,
                    "Goody #" + dtGoody.GoodyNum + ": DTS-2 USD customs value must match recalculated DT g45.");

                // Each method 61 field is paired with its DT cost column.
                // ResolveMethod61ExpectedCost converts to KZT only for columns whose total uses
                // CostPrice.
                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG13a, dtGoody.TableCostG13a, tc),
                    additional.Method1AdditionalSum.AgentBonus,
                    "Goody #" + dtGoody.GoodyNum + ": 13a mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG13b, dtGoody.TableCostG13b, tc),
                    additional.Method1AdditionalSum.PackageExpenses,
                    "Goody #" + dtGoody.GoodyNum + ": 13b mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG14a, dtGoody.TableCostG14a, tc),
                    additional.Method1AdditionalSum.StoreCost,
                    "Goody #" + dtGoody.GoodyNum + ": 14a mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG14b, dtGoody.TableCostG14b, tc),
                    additional.Method1AdditionalSum.ProductionToolkitCost,
                    "Goody #" + dtGoody.GoodyNum + ": 14b mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG14v, dtGoody.TableCostG14v, tc),
                    additional.Method1AdditionalSum.WorkingStockCost,
                    "Goody #" + dtGoody.GoodyNum + ": 14v mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG14g, dtGoody.TableCostG14g, tc),
                    additional.Method1AdditionalSum.DesignPayment,
                    "Goody #" + dtGoody.GoodyNum + ": 14g mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG15, dtGoody.TableCostG15, tc),
                    additional.Method1AdditionalSum.IntellectualPropertyPayment,
                    "Goody #" + dtGoody.GoodyNum + ": 15 mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG16, dtGoody.TableCostG16, tc),
                    additional.Method1AdditionalSum.SellerIncome,
                    "Goody #" + dtGoody.GoodyNum + ": 16 mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG17, dtGoody.TableCostG17, tc),
                    additional.Method1AdditionalSum.BorderTransportCharges,
                    "Goody #" + dtGoody.GoodyNum + ": 17 mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG18, dtGoody.TableCostG18, tc),
                    additional.Method1AdditionalSum.LoadCharges,
                    "Goody #" + dtGoody.GoodyNum + ": 18 mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG19, dtGoody.TableCostG19, tc),
                    additional.Method1AdditionalSum.InsuranceCharges,
                    "Goody #" + dtGoody.GoodyNum + ": 19 mismatch DT vs rebuilt DTS-2.");

                // Columns 21, 22 and 23 are compared with the Method1Deduction block rather than
                // with Method1AdditionalSum.
                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG21, dtGoody.TableCostG21, tc),
                    additional.Method1Deduction.BuildingAmount,
                    "Goody #" + dtGoody.GoodyNum + ": 21 mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG22, dtGoody.TableCostG22, tc),
                    additional.Method1Deduction.UnionTransportCharge,
                    "Goody #" + dtGoody.GoodyNum + ": 22 mismatch DT vs rebuilt DTS-2.");

                Assert.AreEqual(
                    ResolveMethod61ExpectedCost(tc.TotalG23, dtGoody.TableCostG23, tc),
                    additional.Method1Deduction.UnionTaxPayment,
                    "Goody #" + dtGoody.GoodyNum + ": 23 mismatch DT vs rebuilt DTS-2.");
            }

            // The document totals are compared as sums over the DT goods and over the DTS-2 goods
            // list.
            Assert.AreEqual(
                gtd.Goodys.Sum(s => s.g45),
                dts2.DTSout_CUGoodsCustomsCost.Sum(s => s.NationalDeclaredCustomsCost),
                "Document total customs value must remain equal between DT and rebuilt DTS-2.");
        }

        /// <summary>
        /// Loads the shared case document from fDocPath. Each call returns a new GTD, so a test can
        /// change it without affecting the others.
        /// </summary>
        private GTD LoadCaseDocument() {
            var fileName = Path.Combine(fDocPath, "S60052A000006_2.0.22 Debug.xd3");
            // A missing deployed file fails the test with its path, rather than with an error
            // inside LoadFromFile.
            Assert.IsTrue(File.Exists(fileName), "File not found: " + fileName);

            var gtd = new GTD(null, null);
            gtd.LoadFromFile(fileName);
            return gtd;
        }
        /// <summary>
        /// DTS-2 method 61 shape: method 6 on base method 1 in KZT, dated by the DT, filled via Assign.
        /// </summary>
        private static BrokerDataClasses.DTS2.DTSout_CUType CreateMethod61Dts2FromGtd(GTD gtd) {
            // The initializer runs before Assign, so Assign sees form 2, method 6 on base method
            // 1, currency KZT, and calculation and currency dates equal to the DT date.
            var dts2 = new BrokerDataClasses.DTS2.DTSout_CUType(gtd) {
                FormDTS = 2,
                DT = gtd,
                CustomsCostMethodCode = "6",
                BaseMethodCode = "1",
                CurrencyCode = "KZT",
                DateCalculate = gtd.gA.Date,
                CurrencyDate = gtd.gA.Date
            };
            dts2.Assign(gtd);
            return dts2;
        }

        /// <summary>
        /// KTS-2 build via Assign path.
        /// </summary>
        private static BrokerDataClasses.KTS.KTS2 CreateKts2FromGtd(GTD gtd) {
            // Built the same way as the DTS-1: constructed with null arguments, then filled by
            // Assign from the DT.
            var kts = new BrokerDataClasses.KTS.KTS2(null, null);
            kts.Assign(gtd);
            return kts;
        }

        /// <summary>
        /// For a total whose AllocationAlgorithm is CostPrice, the DT per-goody value is converted
        /// from the total's currency to KZT through the table's CurrencyList. Any other algorithm
        /// returns the value unchanged.
        /// </summary>
        private static decimal ResolveMethod61ExpectedCost(BrokerDataClasses.TotalValue totalValue, decimal goodyTableCostValue, BrokerDataClasses.TableCosts tableCosts) {
            if (totalValue.AllocationAlgorithm == BrokerDataClasses.AllocationAlgorithm.CostPrice) {
                return tableCosts.CurrencyList.Convert(totalValue.CurrencyCode, "KZT", goodyTableCostValue);
            }
            return goodyTableCostValue;
        }

        private static decimal[] CaptureDts2Method61AgentBonus(BrokerDataClasses.DTS2.DTSout_CUType dts2) {
            // Returns per-goody AgentBonus values in DTSout_CUGoodsCustomsCost order. Their
            // indices are compared with GoodyStub indices built from gtd.Goodys.
            return dts2.DTSout_CUGoodsCustomsCost
                .Select(g => g.DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.AgentBonus)
                .ToArray();
        }

        private static decimal[,] CaptureDtTableCostMatrix(GTD gtd) {
            // One row per goody and 15 fixed columns. The column order and signs must match the
            // matrix CalcArray returns, because FindSingleChangedRow compares the two cell by
            // cell.
            var matrix = new decimal[gtd.Goodys.Count, 15];
            for (var goodIndex = 0; goodIndex < gtd.Goodys.Count; goodIndex++) {
                var goody = gtd.Goodys[goodIndex];
                matrix[goodIndex, 0] = goody.TableCostG13a;
                matrix[goodIndex, 1] = goody.TableCostG13b;
                matrix[goodIndex, 2] = goody.TableCostG14a;
                matrix[goodIndex, 3] = goody.TableCostG14b;
                matrix[goodIndex, 4] = goody.TableCostG14g;
                matrix[goodIndex, 5] = goody.TableCostG14v;
                matrix[goodIndex, 6] = goody.TableCostG15;
                matrix[goodIndex, 7] = goody.TableCostG16;
                matrix[goodIndex, 8] = goody.TableCostG17;
                matrix[goodIndex, 9] = goody.TableCostG18;
                matrix[goodIndex, 10] = goody.TableCostG19;
                // 21, 22, 23 and EX11 are stored with the sign flipped. If these signs differed
                // from CalcArray's, every goody with a nonzero value there would show up as
                // changed.
                matrix[goodIndex, 11] = -goody.TableCostG21;
                matrix[goodIndex, 12] = -goody.TableCostG22;
                matrix[goodIndex, 13] = -goody.TableCostG23;
                matrix[goodIndex, 14] = -goody.TableCostEX11;
            }
            return matrix;
        }

        /// <summary>
        /// Sums absolute cell differences per row, so opposite changes within one row, such as
        /// +0.01 in one column and -0.01 in another, still mark the row as changed.
        /// </summary>
        private static int FindSingleChangedRow(decimal[,] before, decimal[,] after) {
            // Shape mismatches fail here with a clear message, before any index goes out of range
            // in the loop.
            Assert.AreEqual(before.GetLength(0), after.GetLength(0), "Row count mismatch.");
            Assert.AreEqual(before.GetLength(1), after.GetLength(1), "Column count mismatch.");

            var changedRows = new List<int>();
            for (var row = 0; row < before.GetLength(0); row++) {
                var rowDifference = 0m;
                for (var col = 0; col < before.GetLength(1); col++) {
                    rowDifference += Math.Abs(after[row, col] - before[row, col]);
                }
                if (rowDifference != 0m) changedRows.Add(row);
            }

            // Fails the test when the residual went nowhere or was spread over several rows.
            Assert.AreEqual(1, changedRows.Count, "Expected exactly one row to receive residual delta.");
            return changedRows[0];
        }

        /// <summary>
        /// Uses the same row test as FindSingleChangedRow but returns every changed row, and the
        /// list may be empty.
        /// </summary>
        private static List<int> FindChangedRows(decimal[,] before, decimal[,] after) {
            Assert.AreEqual(before.GetLength(0), after.GetLength(0), "Row count mismatch.");
            Assert.AreEqual(before.GetLength(1), after.GetLength(1), "Column count mismatch.");

            var changedRows = new List<int>();
            for (var row = 0; row < before.GetLength(0); row++) {
                var rowDifference = 0m;
                for (var col = 0; col < before.GetLength(1); col++) {
                    rowDifference += Math.Abs(after[row, col] - before[row, col]);
                }
                if (rowDifference != 0m) changedRows.Add(row);
            }
            return changedRows;
        }

        private static int FindSingleChangedIndex(decimal[] before, decimal[] after) {
            // Fails unless exactly one index differs, then returns that index.
            var changed = FindChangedIndices(before, after);
            Assert.AreEqual(1, changed.Count, "Expected exactly one goody to receive residual delta.");
            return changed[0];
        }

        /// <summary>
        /// Compares values exactly. Decimal equality ignores trailing zeros, so 2.3 and 2.30 do not
        /// count as a change.
        /// </summary>
        private static List<int> FindChangedIndices(decimal[] before, decimal[] after) {
            Assert.AreEqual(before.Length, after.Length, "Length mismatch.");
            var changed = new List<int>();
            for (var i = 0; i < before.Length; i++) {
                if (before[i] != after[i]) changed.Add(i);
            }
            return changed;
        }

        private static int SelectLegacyDtRecipient(IList<GoodyStub> goods) {
            // Returns the last index. An empty list gives -1.
            return goods.Count - 1;
        }

        private static int SelectCurrentDtRecipientByWeight(IList<GoodyStub> goods) {
            // Ties go to the later goody because of >=. Example: G35 values of 500, 300, 500 give
            // index 2. A one-item or empty list returns 0.
            var recipient = 0;
            for (int i = 1; i < goods.Count; i++) {
                if (goods[i].G35 >= goods[recipient].G35) {
                    recipient = i;
                }
            }
            return recipient;
        }

        private static int SelectDtsRecipient(IList<GoodyStub> goods, CalcCostMode mode) {
            // Strict > keeps the first goody with the largest value. For any mode other than the
            // two checked, the loop never moves and 0 is returned, and an empty list also gives 0.
            var recipient = 0;
            for (var i = 1; i < goods.Count; i++) {
                if (mode == CalcCostMode.cm42to45) {
                    if (goods[i].G42 > goods[recipient].G42) recipient = i;
                } else if (mode == CalcCostMode.cm45to42) {
                    if (goods[i].G45 > goods[recipient].G45) recipient = i;
                }
            }
            return recipient;
        }

        /// <summary>
        /// The recipient takes the difference between the total and the sum of the rounded parts,
        /// so the result always adds up to the total exactly. A recipient index outside the array
        /// throws.
        /// </summary>
        private static decimal[] AllocateSingleLineWithRecipient(decimal total, IList<decimal> bases, int recipient) {
            var allocated = AllocateRoundedWithoutDelta(total, bases);
            var delta = total - allocated.Sum();
            allocated[recipient] += delta;
            return allocated;
        }

        /// <summary>
        /// Each share is total × base / sum of bases, rounded to 2 places with midpoints away from
        /// zero, and no residual is applied. Example: 7.00 over 101, 100 and 100 gives 2.35, 2.33
        /// and 2.33, which sum to 7.01.
        /// </summary>
        private static decimal[] AllocateRoundedWithoutDelta(decimal total, IList<decimal> bases) {
            var baseSum = bases.Sum();
            var allocated = new decimal[bases.Count];
            // Empty or all-zero bases return zeros and avoid a division by zero.
            if (baseSum == 0m) return allocated;

            for (var i = 0; i < bases.Count; i++) {
                var exact = total * bases[i] / baseSum;
                allocated[i] = Math.Round(exact, 2, MidpointRounding.AwayFromZero);
            }
            return allocated;
        }

        /// <summary>
        /// For each column, puts the gap between the target total and the current sum on the
        /// recipient row, then returns one sum per row.
        /// </summary>
        private static decimal[] ApplyColumnDeltasAndCollapseRows(decimal[,] allocated, decimal[] targetColumnTotals, int recipientRow) {
            var rowCount = allocated.GetLength(0);
            var columnCount = allocated.GetLength(1);
            // Each column needs its own target, so a length mismatch fails before any adjustment.
            Assert.AreEqual(columnCount, targetColumnTotals.Length, "Target column totals length mismatch.");

            // The clone keeps the caller's matrix untouched. The test calls this twice on the same
            // input, and without the copy the second call would start from already adjusted
            // values.
            var adjusted = (decimal[,])allocated.Clone();
            for (var col = 0; col < columnCount; col++) {
                decimal current = 0m;
                for (var row = 0; row < rowCount; row++) current += adjusted[row, col];
                // The gap is measured before this column is changed and added in one step, so each
                // column then sums exactly to its target.
                adjusted[recipientRow, col] += targetColumnTotals[col] - current;
            }

            // Collapsing by rows turns the per-column changes into one value per goody, which is
            // what the test compares.
            var result = new decimal[rowCount];
            for (var row = 0; row < rowCount; row++) {
                decimal rowSum = 0m;
                for (var col = 0; col < columnCount; col++) rowSum += adjusted[row, col];
                result[row] = rowSum;
            }
            return result;
        }

        /// <summary>
        /// Immutable holder for the three values the recipient rules compare. It is filled once
        /// through the constructor in the order g42, g45, g35.
        /// </summary>
        private sealed class GoodyStub {
            public GoodyStub(decimal g42, decimal g45, decimal g35) {
                G42 = g42;
                G45 = g45;
                G35 = g35;
            }
            public decimal G42 { get; private set; }
            public decimal G45 { get; private set; }
            public decimal G35 { get; private set; }
        }
    }
}
