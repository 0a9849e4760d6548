/*
 * Checks that a goods item's customs value (g45) is rounded once at the end rather than after each
 * step, using a saved declaration whose case item is stored 0.01 KZT below the expected figure.
 * Each test sets the global rounding mode through WithRoundMode and loads the file. Most tests
 * then force RecalcGoodys and compare g45, the declaration total and the values carried into the
 * DTS-1, DTS-2 and KDT forms. The rounding settings are static RoundProperty fields, so the
 * helpers save and restore them around every action. Two-item cases are built from the same file
 * by trimming it and rewriting weights, rate and transport.
 */
using System;
using System.IO;
using System.Linq;
using Broker;
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using TableCosts = BrokerDataClasses.TableCosts;
using AllocationAlgorithm = BrokerDataClasses.AllocationAlgorithm;
using BrokerDataClasses.KDTKTS;
using Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using UnitTests;

namespace DocumentsTest
{
    /// <summary>
    /// Округление таможенной стоимости по графе 45: у каждого товара своя окончательная сумма,
    /// г.12 ДТ равна сумме г.45 ДТ, и все зависимые формы печатают округленные суммы.
    /// </summary>
    [TestClass]
    [DeploymentItem(@"TestDocuments\DTS\g45_final_rounding_keden.xd3", @"TestDocuments\DTS")]
    public class G45FinalRoundingTests : BaseDbTest
    {
        /// <summary>Декларация с суммой 201 595,67 KZT, где Кеден посчитал 201 595,68 KZT</summary>
        private const string CaseFile = @"DTS\g45_final_rounding_keden.xd3";

        /// <summary>
        /// Values written into RoundProperty.TableCostRoundMode; the tests compare behaviour under
        /// each.
        /// </summary>
        private const int OldRoundingMode = 3;
        private const int G45FinalRoundingMode = 5;
        /// <summary>
        /// Goods are looked up by this GoodyNum, not by position.
        /// </summary>
        private const int CaseGoodyNum = 8;
        private const int Row17 = 8;

        #region Воспроизведение

        [TestMethod]
        public void CaseDocument_ReproducesKedenExample()
        {
            // Loaded without recalculation, so every value is exactly as stored in the file.
            GTD gtd = LoadCaseDocument();
            TableCosts tableCosts = gtd.TableCosts;
            GTDGoody goody = CaseGoody(gtd);

            // These asserts pin the input data; if the file changes, the expected figures in later
            // tests no longer follow.
            Assert.AreEqual(2, gtd.Resolution, "Ожидается ДТ второй редакции.");
            Assert.AreEqual(CalcCostMode.CalcFromG42, tableCosts.CalcCostMode,
                "Ожидается расчет г.45 из г.42.");

            Assert.AreEqual(432.80M, goody.g42.Count);
            Assert.AreEqual(367.500M, goody.g35);
            Assert.AreEqual(797.777M, tableCosts.TotalWeightBrutto);
            Assert.AreEqual("KZT", tableCosts.TotalG17.CurrencyCode);
            Assert.AreEqual(2246803.13M, tableCosts.TotalG17.Value);
            Assert.AreEqual(AllocationAlgorithm.W, tableCosts.TotalG17.AllocationAlgorithm);

            Assert.AreEqual(201595.67M, goody.g45,
                "В файле г.45 посчитана с промежуточными округлениями.");
        }

        [TestMethod]
        public void G45FinalRounding_CaseGoody_EqualsKeden_AndG12IsSumOfG45()
        {
            WithRoundMode(G45FinalRoundingMode, () =>
            {
                GTD gtd = LoadCaseDocument();
                // Without this call the loaded g45 stays as stored, as the load-without-recalc
                // test shows; only recalculation applies the mode.
                gtd.TableCosts.RecalcGoodys();
                GTDGoody goody = CaseGoody(gtd);

                Assert.AreEqual(201595.68M, goody.g45);
                // Exact equality, so any extra rounding or redistribution of the total would fail
                // here.
                Assert.AreEqual(gtd.Goodys.Sum(g => g.g45), gtd.TableCosts.TotalCustomsValue,
                    "г.12 равна сумме г.45 без повторного округления.");
            });
        }

        [TestMethod]
        public void OldRounding_CaseGoody_StaysAsBefore()
        {
            WithRoundMode(OldRoundingMode, () =>
            {
                GTD gtd = LoadCaseDocument();
                gtd.TableCosts.RecalcGoodys();

                // The same recalculation under the old mode keeps the file's .67, so only the mode
                // moves the value by 0.01.
                Assert.AreEqual(201595.67M, CaseGoody(gtd).g45);
            });
        }

        [TestMethod]
        public void G45FinalRounding_LoadWithoutRecalc_DoesNotChangeG45AndG12()
        {
            WithRoundMode(G45FinalRoundingMode, () =>
            {
                GTD gtd = LoadCaseDocument();

                // Opening a document does not rewrite saved values even in the new mode; only an
                // explicit recalculation does.
                Assert.AreEqual(201595.67M, CaseGoody(gtd).g45, "При открытии г.45 не пересчитывается.");
                Assert.AreEqual(29669420.79M, gtd.g12, "При открытии г.12 не пересчитывается.");
            });
        }

        [TestMethod]
        public void G45FinalRounding_TwoEqualGoods_RemainderIsNotMovedToAnyGoody()
        {
            WithRoundMode(G45FinalRoundingMode, () =>
            {
                // Equal weights split transport 1000.05 into 500.025 per item; 100000 + 500.025 =
                // 100500.025 rounds half away from zero to 100500.03 for each item.
                GTD gtd = LoadTwoGoodsDocument(10, 10, 1000.05M);

                Assert.AreEqual(100500.03M, gtd.Goodys[0].g45);
                Assert.AreEqual(100500.03M, gtd.Goodys[1].g45);
                // The total is the plain sum 201000.06, which is 0.01 above goods plus transport;
                // that difference is not taken back from either item.
                Assert.AreEqual(201000.06M, gtd.TableCosts.TotalCustomsValue);
            });
        }

        [TestMethod]
        public void OldRounding_TwoEqualGoods_RemainderGoesToOneGoody()
        {
            WithRoundMode(OldRoundingMode, () =>
            {
                GTD gtd = LoadTwoGoodsDocument(10, 10, 1000.05M);

                // The old mode keeps the total at 201000.05, so the 0.01 difference ends up on one
                // item only.
                Assert.AreEqual(201000.05M, gtd.TableCosts.TotalCustomsValue);
            });
        }

        [TestMethod]
        public void G45FinalRounding_TailBelowHalf_RoundsDown()
        {
            WithRoundMode(G45FinalRoundingMode, () =>
            {
                // Shares are 1000.01 × 99/200 = 495.00495 and 1000.01 × 101/200 = 505.00505; with
                // 100000 added they round to 100495.00 (third decimal 4) and 100505.01 (third
                // decimal 5).
                GTD gtd = LoadTwoGoodsDocument(99, 101, 1000.01M);

                Assert.AreEqual(100495.00M, gtd.Goodys[0].g45);
                Assert.AreEqual(100505.01M, gtd.Goodys[1].g45);
                Assert.AreEqual(201000.01M, gtd.TableCosts.TotalCustomsValue);
            });
        }

        #endregion

        #region Связи с формами печати

        [TestMethod]
        public void G45FinalRounding_Dts1_G25aEqualsG45_LinesNotAdjusted()
        {
            WithG25aFromGtd(() =>
            {
                GTD gtd = LoadCaseDocument();
                gtd.TableCosts.RecalcGoodys();

                DTS1 dts = new DTS1(null, 1, false, null, null);
                // Assign fills one GoodyCost per goods item in declaration order, which the index
                // lookups and the loop below rely on.
                dts.Assign(gtd);
                GoodyCost goody = dts.Goodys[CaseGoodyIndex(gtd)];

                // G25a takes g45 (.68), while the tenge invoice line and the transport line still
                // add up to 201595.67; the lines are not nudged to close the gap.
                Assert.AreEqual(201595.68M, goody.G25a);
                Assert.AreEqual(191245.66M, goody.G11a_2, "Строка фактурной стоимости в тенге.");
                Assert.AreEqual(10350.01M, goody.G17, "Строка транспорта.");

                for (int i = 0; i < gtd.Goodys.Count; i++)
                {
                    // The same equality must hold for every item, not only the case item.
                    Assert.AreEqual(gtd.Goodys[i].g45, dts.Goodys[i].G25a,
                        string.Format("Товар #{0}: г.25а ДТС-1 равна г.45 ДТ.", gtd.Goodys[i].GoodyNum));
                }
            });
        }

        [TestMethod]
        public void OldRounding_Dts1_G25aIsSumOfLines()
        {
            WithRoundMode(OldRoundingMode, () =>
            {
                GTD gtd = LoadCaseDocument();
                gtd.TableCosts.RecalcGoodys();

                DTS1 dts = new DTS1(null, 1, false, null, null);
                dts.Assign(gtd);
                GoodyCost goody = dts.Goodys[CaseGoodyIndex(gtd)];

                // In the old mode the form builds G25a from its own lines, giving the stored .67.
                Assert.IsFalse(goody.IsG25aFromGTD);
                Assert.AreEqual(201595.67M, goody.G25a);
            });
        }

        [TestMethod]
        public void G45FinalRounding_Dts2Method61_G25aEqualsG45_LinesNotAdjusted()
        {
            WithG25aFromGtd(() =>
            {
                GTD gtd = LoadCaseDocument();
                gtd.TableCosts.RecalcGoodys();

                // With these method codes the goods entry carries a DTSMethod1 calculation, which
                // is read below; the dates come from the declaration.
                DTSout_CUType dts = new DTSout_CUType(gtd)
                {
                    FormDTS = 2,
                    DT = gtd,
                    CustomsCostMethodCode = "6",
                    BaseMethodCode = "1",
                    CurrencyCode = "KZT",
                    DateCalculate = gtd.gA.Date,
                    CurrencyDate = gtd.gA.Date
                };
                dts.Assign(gtd);

                GoodsCustomsCostType goody = dts.DTSout_CUGoodsCustomsCost[CaseGoodyIndex(gtd)];
                DTSMethod1Type d1 = goody.DTS_CUCustomsCostCalculation.DTSMethod1;

                Assert.AreEqual(201595.68M, goody.NationalDeclaredCustomsCost);
                Assert.AreEqual(191245.66M, d1.Method1CalculationBasis.DealNationalAmount,
                    "Строка фактурной стоимости в тенге.");
                Assert.AreEqual(10350.01M, d1.Method1AdditionalSum.BorderTransportCharges,
                    "Строка транспорта.");

                // Изменение строки не меняет сумму по графе 25а.
                d1.Method1AdditionalSum.BorderTransportCharges += 1;
                Assert.AreEqual(201595.68M, goody.NationalDeclaredCustomsCost);
            });
        }

        #endregion

        #region КДТ

        [TestMethod]
        public void G45FinalRounding_Kdt_RecalcG45_EqualsKeden()
        {
            WithRoundMode(G45FinalRoundingMode, () =>
            {
                // The KDT copies g45 from the declaration without recalculating, hence the .67
                // precondition.
                KDTKTS kdt = new KDTKTS(LoadCaseDocument(), KDTType.KDT, null);
                Assert.AreEqual(201595.67M, CaseGoody(kdt).g45, "Предусловие: КДТ взяла г.45 из ДТ.");

                // Setting the calculation mode by itself triggers recalculation; the next assert
                // relies on that without an explicit RecalcGoodys call.
                kdt.TableCosts.CalcCostMode = CalcCostMode.CalcFromG42;

                Assert.AreEqual(201595.68M, CaseGoody(kdt).g45);
            });
        }

        #endregion

        #region RoundUtils

        [TestMethod]
        public void Round2_G45FinalRoundingMode_RoundsHalfAwayFromZero()
        {
            WithRoundMode(G45FinalRoundingMode, () =>
            {
                // Banker's rounding would give 100500.02 and -0.12, so these cases tell the two
                // rules apart.
                Assert.AreEqual(100500.03M, RoundUtils.Round2(100500.025M));
                Assert.AreEqual(201595.68M, RoundUtils.Round2(201595.6759M));
                Assert.AreEqual(-0.13M, RoundUtils.Round2(-0.125M));
            });
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Новый режим округления, сумма по графе 25а берется из ДТ.
        /// </summary>
        private static void WithG25aFromGtd(Action action)
        {
            WithRoundMode(G45FinalRoundingMode, () =>
            {
                // Saved here as well, so the flag is restored on leaving this helper, before
                // WithRoundMode restores its own copy.
                bool oldValue = RoundProperty.DtsCustomsValueFromXmlData;

                try
                {
                    // False means G25a is taken from the declaration rather than from stored form
                    // data.
                    RoundProperty.DtsCustomsValueFromXmlData = false;
                    action();
                }
                finally
                {
                    RoundProperty.DtsCustomsValueFromXmlData = oldValue;
                }
            });
        }

        /// <summary>
        /// Sets the mode, clears DtsCustomsValueFromXmlData, runs the action and restores both in
        /// finally, so a failed assert still leaves the statics as found.
        /// </summary>
        private static void WithRoundMode(int mode, Action action)
        {
            int oldMode = RoundProperty.TableCostRoundMode;
            bool oldG25a = RoundProperty.DtsCustomsValueFromXmlData;

            try
            {
                RoundProperty.TableCostRoundMode = mode;
                RoundProperty.DtsCustomsValueFromXmlData = false;
                action();
            }
            finally
            {
                RoundProperty.TableCostRoundMode = oldMode;
                RoundProperty.DtsCustomsValueFromXmlData = oldG25a;
            }
        }

        private static GTDGoody CaseGoody(GTD gtd)
        {
            return gtd.Goodys[CaseGoodyIndex(gtd)];
        }

        private static int CaseGoodyIndex(GTD gtd)
        {
            // ToList gives access to FindIndex; the assert turns a missing item into a clear
            // failure instead of an index exception in the caller.
            int index = gtd.Goodys.ToList().FindIndex(g => g.GoodyNum == CaseGoodyNum);
            Assert.AreNotEqual(-1, index, "В документе нет товара " + CaseGoodyNum);
            return index;
        }

        private GTD LoadCaseDocument()
        {
            string file = Path.Combine(BaseTest.fDocPath, CaseFile);
            // Fails with the full path when the deployed file is absent, rather than with an error
            // inside LoadFromFile.
            Assert.IsTrue(File.Exists(file), "File not found: " + file);

            GTD gtd = new GTD(null, null);
            gtd.LoadFromFile(file);
            return gtd;
        }

        /// <summary>
        /// Два первых товара из файла с заданными весами брутто и транспортом; стоимость каждого 100 000,00 KZT.
        /// </summary>
        private GTD LoadTwoGoodsDocument(decimal g35First, decimal g35Second, decimal transport)
        {
            GTD gtd = LoadCaseDocument();
            TableCosts tableCosts = gtd.TableCosts;

            // Items are removed with IsLoaded cleared; finally sets it back to true even if a
            // removal throws.
            gtd.IsLoaded = false;

            try
            {
                // Removes from the end, so the first two items remain.
                while (gtd.Goodys.Count > 2)
                    gtd.Goodys.RemoveAt(gtd.Goodys.Count - 1);
            }
            finally
            {
                gtd.IsLoaded = true;
            }

            // Курс валюты фактуры 1:1, чтобы стоимость товара в тенге была ровной.
            var kztCurrency = tableCosts.CurrencyList.GetCurrencyInfo(tableCosts.TotalInvoiceValue.Currency.Code);
            // Base and Rate of 1 make the invoice currency convert 1:1, which the assert after
            // recalculation checks.
            kztCurrency.Base = 1;
            kztCurrency.Rate = 1;

            // Стоимость до пересчета: товар 100 000,00 KZT.
            foreach (GTDGoody goody in gtd.Goodys)
                goody.g42.Count = 100000M;

            gtd.Goodys[0].g35 = g35First;
            gtd.Goodys[1].g35 = g35Second;
            // The total weight is the exact sum, so each item's share is its g35 divided by
            // g35First + g35Second.
            tableCosts.TotalWeightBrutto = g35First + g35Second;
            tableCosts.TotalG17.Value = transport;
            // One recalculation after all inputs are set; both items' g45 come from here.
            tableCosts.RecalcGoodys();

            Assert.AreEqual(2, gtd.Goodys.Count);
            Assert.AreEqual(100000M,
                tableCosts.CurrencyList.Convert(tableCosts.TotalInvoiceValue.Currency.Code, "KZT",
                    gtd.Goodys[0].g42.Count),
                "Предусловие: стоимость товара 100 000,00 KZT.");
            // Summing every additional-cost total and comparing it with transport confirms there
            // are no other costs, so each g45 is 100000 plus its transport share.
            Assert.AreEqual(transport,
                tableCosts.TotalG13a.Value + tableCosts.TotalG13b.Value +
                tableCosts.TotalG14a.Value + tableCosts.TotalG14b.Value + tableCosts.TotalG14g.Value +
                tableCosts.TotalG14v.Value + tableCosts.TotalG15.Value + tableCosts.TotalG16.Value +
                tableCosts.TotalG17.Value + tableCosts.TotalG18.Value + tableCosts.TotalG19.Value +
                tableCosts.TotalG21.Value + tableCosts.TotalG22.Value + tableCosts.TotalG23.Value +
                tableCosts.TotalEx11.Value,
                "Предусловие: кроме транспорта, расходов нет.");

            return gtd;
        }

        #endregion
    }
}
