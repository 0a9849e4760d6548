/*
 * Tests that build small declarations, correction forms, KTS documents and cost tables in memory,
 * run one calculation on each, and check the figures or lists that come out. Several tests clear
 * the goods a new GTD starts with and add their own, through the Goody or CostsDocument helpers,
 * so totals come only from the lines they set up. Tests that touch static state (the VAT rate
 * context, the catalogs facade, the refinancing rate list) fill it inside a try and reset it in
 * finally, so that later tests start from the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Dtos;
using BrokerDataClasses;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerPaymentsTests
    {
        /// <summary>
        /// Creates a goods item with one box-47 line per (code, amount) pair, appends it to the
        /// declaration's goods and returns it so the caller can set further flags on it.
        /// </summary>
        private static GTDGoody Goody(GTD gtd, params (string code, decimal amount)[] lines)
        {
            var goody = new GTDGoody();
            foreach (var line in lines)
            {
                goody.g47.List.Add(new G47Item(goody) { PaymentModeCode = line.code, PaymentAmount = line.amount });
            }
            gtd.Goodys.Add(goody);
            return goody;
        }

        [TestMethod]
        public void DoCalcGB_SumsBox47ByPaymentCode()
        {
            var gtd = new GTD();
            // A new GTD already holds a goods item; clearing keeps it out of the sums.
            gtd.Goodys.Clear();
            Goody(gtd, ("1010", 100M), ("2010", 50M));
            Goody(gtd, ("2010", 25.5M));
            // The total goods item's 1000 must not reach the sum.
            Goody(gtd, ("2010", 1000M)).IsTotalGoody = true;
            var duty = new GBItem(gtd) { PaymentModeCode = "2010" };
            var other = new GBItem(gtd) { PaymentModeCode = "5010", SumDT = 7M };
            gtd.gB.List.Add(duty);
            gtd.gB.List.Add(other);

            // The test expects the 2010 line to get 50 + 25.5 = 75.5 from the two ordinary goods,
            // ignoring the 1010 line and the total item, while the 5010 line, with no box-47 line
            // of that code, keeps its 7.
            gtd.DoCalcGB(false, true);

            Assert.AreEqual(75.5M, duty.SumDT);
            Assert.AreEqual(7M, other.SumDT);

            // With IsLockGB set, the recalculation must leave the hand-set 0 alone instead of
            // restoring 75.5.
            gtd.IsLockGB = true;
            duty.SumDT = 0;
            gtd.DoCalcGB(false, true);
            Assert.AreEqual(0M, duty.SumDT);
        }

        [TestMethod]
        public void CorrectionBox47_ResultListFollowsList()
        {
            // Items are built with null owners; only the order kept in ResultList is under test.
            var g47 = new G47KDTKTS(null);
            var first = new G47ItemKDTKTS(null);
            var second = new G47ItemKDTKTS(null);
            g47.List.Add(first);
            g47.List.Add(second);
            // ResultList is given the reverse of List's order; removing second from List is
            // expected to drop it from ResultList too, leaving only first.
            g47.ResultList[0] = second;
            g47.ResultList[1] = first;

            g47.List.Remove(second);

            CollectionAssert.AreEqual(new G47Item[] { first }, g47.ResultList.ToArray());
        }

        [TestMethod]
        public void KtsFillGB_OneLinePerPaymentCodeOfBox47()
        {
            var kts = new KTS2();
            foreach (var amount in new[] { 40M, 2.5M })
            {
                var goody = new KTSGoody2();
                goody.G47.List.Add(new KTSG47Item(goody) { PaymentModeCode = "1010", PaymentAmount = amount });
                kts.Goodys.Add(goody);
            }
            // The second goods item gets an extra line of another code, 5010 with 3.
            kts.Goodys[1].G47.List.Add(new KTSG47Item(kts.Goodys[1]) { PaymentModeCode = "5010", PaymentAmount = 3M });

            // Expected: one B line per code in first-seen order, 1010 with 40 + 2.5 = 42.5 and
            // 5010 with 3, and a TotalAmount of 42.5 + 3 = 45.5.
            kts.DoFillGB();

            CollectionAssert.AreEqual(new[] { "1010:42.5", "5010:3" }, kts.GB.List.Select(i => i.PaymentModeCode + ":" + i.PaymentAmount).ToArray());
            Assert.AreEqual(45.5M, kts.GB.TotalAmount);
        }
            /// <summary>
            /// Builds a declaration with the given Resolution whose goods take each tuple's g45 and
            /// g35 directly and its g42 as the Count of the item's g42 box, in tuple order.
            /// </summary>
            private static GTD CostsDocument(int resolution, params (decimal g42, decimal g45, decimal g35)[] goods)
        {
            var gtd = new GTD { Resolution = resolution };
            gtd.Goodys.Clear();
            foreach (var g in goods)
            {
                var goody = new GTDGoody { g45 = g.g45, g35 = g.g35 };
                goody.g42.Count = g.g42;
                gtd.Goodys.Add(goody);
            }
            return gtd;
        }

        [TestMethod]
        public void TableCosts_ManualRowTotalIsSumOfGoods()
        {
            var gtd = CostsDocument(1, (10M, 10M, 1M), (20M, 20M, 2M));
            gtd.Goodys[0].TableCostG17 = 12.5M;
            gtd.Goodys[1].TableCostG17 = 7.25M;
            // Manually keeps each goods item's entered TableCostG17 and makes the total their sum,
            // 12.5 + 7.25 = 19.75.
            gtd.TableCosts.TotalG17.AllocationAlgorithm = AllocationAlgorithm.Manually;

            gtd.TableCosts.RecalcGoodys();

            Assert.AreEqual(19.75M, gtd.TableCosts.TotalG17.Value);
            Assert.AreEqual(12.5M, gtd.Goodys[0].TableCostG17);
        }

        [TestMethod]
        public void TableCosts_ByWeight_CentsGoToLastHeaviestGoody()
        {
            var gtd = CostsDocument(1, (1M, 1M, 5M), (1M, 1M, 5M), (1M, 1M, 5M));
            // 10 over three equal goods gives 3.333… each; two get 3.33 and the leftover 10 − 6.66
            // − 3.33 = 0.01 is expected on the last of the equally heaviest.
            gtd.TableCosts.TotalG15.Value = 10M;

            gtd.TableCosts.RecalcGoodys();

            CollectionAssert.AreEqual(new[] { 3.33M, 3.33M, 3.34M }, gtd.Goodys.Select(g => g.TableCostG15).ToArray());
        }

        [TestMethod]
        public void TableCosts_ByCostInResolution2_CentsGoToFirstMaxG42()
        {
            var gtd = CostsDocument(2, (101M, 1M, 1M), (100M, 1M, 9M), (100M, 1M, 2M));
            gtd.TableCosts.CalcCostMode = CalcCostMode.cm42to45;
            gtd.TableCosts.TotalG17.AllocationAlgorithm = AllocationAlgorithm.CostPrice;
            // The expected 2.34, 2.33, 2.33 puts the extra cent on the first goods with the
            // largest g42 (101), not on the one with the largest g35 (9).
            gtd.TableCosts.TotalG17.Value = 7M;

            gtd.TableCosts.RecalcGoodys();

            CollectionAssert.AreEqual(new[] { 2.34M, 2.33M, 2.33M }, gtd.Goodys.Select(g => g.TableCostG17).ToArray());
        }
            [TestMethod]
        public void Dts2Allocate_CentsGoToFirstMaxG45WhateverTheAlgorithm()
        {
            var gtd = CostsDocument(2, (1M, 1M, 1M), (1M, 1M, 1M), (1M, 1M, 1M));
            var dts = new BrokerDataClasses.DTS2.DTSout_CUType { CustomsCostMethodCode = "6", BaseMethodCode = "1", DT = gtd };
            // The DTS goods get DT_G45 of 100, 300, 300 and are tied to the declaration's goods by
            // goods number.
            decimal[] g45 = { 100M, 300M, 300M };
            for (int i = 0; i < 3; i++)
            {
                gtd.Goodys[i].GoodyNum = i + 1;
                dts.DTSout_CUGoodsCustomsCost.Add(new BrokerDataClasses.DTS2.GoodsCustomsCostType(dts) { GTDGoodsNumber = i + 1, DT_G45 = g45[i] });
            }
            var tc = new BrokerDataClasses.DTS2.TableCosts(dts);
            // One row of the table is switched to WeightBrutto, yet the expected result still puts
            // the extra cent of 10 / 3 on the second goods, the first with the largest DT_G45.
            tc.List[4].AllocationAlgorithm = BrokerDataClasses.DTS2.AllocationAlgorithm.WeightBrutto;
            // The agent bonus entered at table level is what Allocate spreads to each goods item's
            // own AgentBonus.
            tc.Goods.DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.AgentBonus = 10M;

            tc.Allocate(true);

            CollectionAssert.AreEqual(new[] { 3.33M, 3.34M, 3.33M },
                dts.DTSout_CUGoodsCustomsCost.Select(g => g.DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.AgentBonus).ToArray());
        }

        [TestMethod]
        public void GBFullList_ReplacesALineByItsBreakdown()
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            var whole = new GBItem(gtd) { PaymentModeCode = "1010", PaymentAmount = 10M };
            var split = new GBItem(gtd) { PaymentModeCode = "2010", PaymentAmount = 30M };
            split.Details.Add(new GBItem(gtd) { PaymentModeCode = "2010", PaymentAmount = 20M });
            split.Details.Add(new GBItem(gtd) { PaymentModeCode = "2010", PaymentAmount = 10M });
            gtd.gB.List.Add(whole);
            gtd.gB.List.Add(split);

            // A line without details appears as itself; a line with details is replaced by them in
            // order, so the split line's own 30 does not appear.
            CollectionAssert.AreEqual(new[] { 10M, 20M, 10M }, gtd.gB.FullList.Select(i => i.PaymentAmount).ToArray());
        }

        /// <summary>
        /// Answers both catalog interfaces with one object: Kzntm returns the object itself and
        /// GetFilteredData ignores the code and date.
        /// </summary>
        private class Measures : ICatalogsFacade, IKzntmService
        {
            public IKzntmService Kzntm => this;

            public Task<IEnumerable<(KEDEN_NTMTARDto tar, KEDEN_NTMTABDto tab, KEDEN_NTMCATDto cat)>> GetFilteredData(string tnved, DateTime date)
            {
                // Four rows: C1 for 40, A1 twice (once listing 40 and 51), and B1 only for 10. The
                // test expects B1 dropped, A1 once despite its two rows, and the result in code
                // order.
                IEnumerable<(KEDEN_NTMTARDto tar, KEDEN_NTMTABDto tab, KEDEN_NTMCATDto cat)> list = new[]
                {
                    (new KEDEN_NTMTARDto { NTM_COD = "C1", B37 = "40" }, new KEDEN_NTMTABDto(), new KEDEN_NTMCATDto()),
                    (new KEDEN_NTMTARDto { NTM_COD = "A1", B37 = "40, 51" }, new KEDEN_NTMTABDto(), new KEDEN_NTMCATDto()),
                    (new KEDEN_NTMTARDto { NTM_COD = "A1", B37 = "40" }, new KEDEN_NTMTABDto(), new KEDEN_NTMCATDto()),
                    (new KEDEN_NTMTARDto { NTM_COD = "B1", B37 = "10" }, new KEDEN_NTMTABDto(), new KEDEN_NTMCATDto())
                };
                return Task.FromResult(list);
            }
        }

        [TestMethod]
        public void GoodyNTR_ListsTheRegimesMeasuresAndTicksTheSign()
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            gtd.Regime.Feature = "4000";
            var goody = new GTDGoody(gtd) { g33 = "0101210000", RestrictionSign_lorlavio = "C1" };
            gtd.Goodys.Add(goody);
            // CatalogsFacade is static, so it is saved here and put back in finally.
            ICatalogsFacade saved = AppData.CatalogsFacade;
            AppData.CatalogsFacade = new Measures();
            try
            {
                var ntr = new Broker.CommonControls.GoodyNTR(goody);
                ntr.GetData();

                CollectionAssert.AreEqual(new[] { "A1", "C1" }, ntr.ListKZNTM.Select(m => m.NTM_code).ToArray());
                // Only C1 is ticked, the code already held in the goods item's
                // RestrictionSign_lorlavio.
                CollectionAssert.AreEqual(new[] { false, true }, ntr.ListKZNTM.Select(m => m.IsSelected).ToArray());
            }
            finally
            {
                AppData.CatalogsFacade = saved;
            }
        }

        [TestMethod]
        public void NewGoody_Box47ReachesItsDeclaration()
        {
            var gtd = new GTD();

            // A new GTD comes with one goods item; two steps up the owner chain from its box 47
            // lead back to the declaration.
            Assert.AreSame(gtd, gtd.Goodys[0].g47.MainObject.MainObject);
        }

        [TestMethod]
        public void SwitchingAutoCalcG47On_RecalculatesVatLineAndTellsThePage()
        {
            NdsRatesContext.Clear();
            // One base rate of 16% that starts before the declaration's calculation date.
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "%", TaxAdvalor = 16m, BeginDate = new DateTime(2026, 1, 1) });
            try
            {
                var gtd = new GTD { DateCalculate = new DateTime(2026, 2, 1) };
                var goody = gtd.Goodys[0];
                goody.g33 = "8471300000";
                goody.g45 = 1000m;
                var changed = new List<string>();
                // Binding is switched off first so that turning AutoCalcG47 on can be seen to
                // switch it back on.
                gtd.AutoCalcG47Binding = false;
                gtd.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

                // Expected: a VAT line at 16% of g45 1000, giving 160, change notices for both
                // properties, and binding on again.
                gtd.AutoCalcG47 = true;

                G47Item nds = goody.g47.List.Single(i => i.ItemType == G47ItemType.Nds);
                Assert.AreEqual(16m, nds.Rate);
                Assert.AreEqual(160m, nds.PaymentAmount);
                CollectionAssert.IsSubsetOf(new[] { "AutoCalcG47", "AutoCalcG47Binding" }, changed);
                Assert.IsTrue(gtd.AutoCalcG47Binding);
            }
            finally
            {
                NdsRatesContext.Clear();
            }
        }

        [TestMethod]
        public void Box40VatChoice_OffersTheBaseRateOfTheDateAndTheReducedRateOfTheDocuments()
        {
            NdsRatesContext.Clear();
            // An older 12% base rate that ends before the 16% one begins, plus a reduced 5% for
            // group 8359 granted by document code 01011.
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "%", TaxAdvalor = 12m, EndDate = new DateTime(2025, 12, 31) });
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "%", TaxAdvalor = 16m, BeginDate = new DateTime(2026, 1, 1) });
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "8359", TaxAdvalor = 5m, ReducedNdsDocCodes = "01011" });
            try
            {
                var goody = new GTD().Goodys[0];
                goody.g33 = "8359000000";
                // The goods code begins with 8359 and box 44 carries document 01011, so the row
                // offers the reduced rate beside the base rate of its date.
                goody.g44.List.Add(new G44_Data(goody.g44) { DocumentCode = "01011" });
                var doc = new DocG40(goody.g40.MainObject) { DocDate = new DateTime(2026, 2, 1) };

                Assert.AreEqual(16m, doc.BaseNdsValue);
                Assert.AreEqual("16%", doc.BaseNdsLabel);
                Assert.AreEqual(5m, doc.ReducedNdsValue);
                Assert.AreEqual("5%", doc.ReducedNdsLabel);

                // Moving the document's date into the older period and re-initializing picks the
                // 12% base rate.
                doc.DocDate = new DateTime(2025, 6, 1);
                doc.InitializeDefaultNdsRate();
                Assert.AreEqual(12m, doc.NdsRate);
            }
            finally
            {
                NdsRatesContext.Clear();
            }
        }

        [TestMethod]
        public void PaymentSplitIsValidOnlyWhenItAddsUpToTheSum()
        {
            GBItem item = new GBItem(null) { SumDT = 100m };
            // With no details the split counts as valid; 60 of 100 is not, and 60 + 40 = 100 is
            // again.
            Assert.IsTrue(item.SumDetailValid);
            item.Details.Add(new GBItem(item) { PaymentAmount = 60m });
            Assert.IsFalse(item.SumDetailValid);
            item.Details.Add(new GBItem(item) { PaymentAmount = 40m });
            Assert.IsTrue(item.SumDetailValid);
        }

        [TestMethod]
        public void Box47VatFromBox40_UsesTheRateChosenForTheRow()
        {
            NdsRatesContext.Clear();
            NdsRatesContext.AddRate(new RateInfo { GroupeCode = "%", TaxAdvalor = 16m, BeginDate = new DateTime(2026, 1, 1) });
            try
            {
                var gtd = new GTD { g7 = "ВДТ" };
                var goody = gtd.Goodys[0];
                var chosen = new DocG40(goody) { DocDate = new DateTime(2026, 2, 1), CustomsCost = 1000m, IsCalculatable = true };
                // The first row's rate is set to 5 without recalculating box 47; the second row
                // keeps the default for its date.
                chosen.UpdateNDSRateWithoutRecalcG47(5m);
                goody.g40.List.Add(chosen);
                goody.g40.List.Add(new DocG40(goody) { DocDate = new DateTime(2026, 2, 1), CustomsCost = 1000m, IsCalculatable = true });

                // Expected VAT lines in row order with rates 5 and 16; the first pays 1000 × 5% =
                // 50.
                goody.CalcG47Lines(true);

                List<G47Item> nds = goody.g47.List.Where(i => i.ItemType == G47ItemType.Nds).OrderBy(i => i.LineNumber).ToList();
                CollectionAssert.AreEqual(new[] { 5m, 16m }, nds.Select(i => i.Rate).ToArray());
                Assert.AreEqual(50m, nds[0].PaymentAmount);
            }
            finally
            {
                NdsRatesContext.Clear();
            }
        }

        /// <summary>
        /// An interest run joins two entries of equal rate; the penalty run after it keeps them
        /// apart by their coefficients and still finds the later one for a date inside it.
        /// </summary>
        [TestMethod]
        public void RefinancingCalc_InterestRunLeavesTheRatesForThePenaltyRun()
        {
            // The private static list is reached by reflection to insert two rate entries of equal
            // rate but different coefficients; it is cleared in finally.
            var list = (List<Broker.GTD.RefinancingRate>)typeof(Broker.GTD.RefinancingRatesContext)
                .GetField("list", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            var january = new Broker.GTD.RefinancingRate { StartDate = new DateTime(2011, 1, 1), StopDate = new DateTime(2011, 1, 31) };
            january.Rates.Add(new Broker.GTD.MonthRate { Rate = 8M, Coef = 1M });
            var february = new Broker.GTD.RefinancingRate { StartDate = new DateTime(2011, 2, 1) };
            february.Rates.Add(new Broker.GTD.MonthRate { Rate = 8M, Coef = 2M });
            list.Add(january);
            list.Add(february);
            try
            {
                // The first run, with false, spans both entries; the second, with true, asks for
                // one date inside the later entry.
                Broker.GTD.RefinancingRatesContext.Calc(new DateTime(2011, 1, 10), new DateTime(2011, 2, 10), 10000M, false);
                var result = Broker.GTD.RefinancingRatesContext.Calc(new DateTime(2011, 2, 10), new DateTime(2011, 2, 10), 10000M, true);

                Assert.AreEqual(1, result.List.Count);
                Assert.AreEqual(2M, result.List[0].Coef);
            }
            finally
            {
                list.Clear();
            }
        }
    }
}
