/*
 * Tests the IS_CALC_NDS_FROM_PROCESSING_COST_PROC_4021 setting. Under it, the VAT tax base of a
 * procedure 4021 export goods item is StoimSyr alone instead of StoimSyr plus other payments. Each
 * test sets the property through a scope object that restores the previous value on disposal. It
 * then builds a goods item with CreateProc4021Goody, adds G47 payment lines by hand, runs CalcNDS
 * and reads the main VAT line. The cases vary the flag, the declaration date and the procedure
 * code. With StoimSyr 75000 and a duty of 1250, the base is 75000 when the setting applies and
 * 76250 when it does not.
 */
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;
using System;
using System.Linq;
using System.Reflection;

namespace DocumentsTest.G47
{
    [TestClass]
    public class NdsProcessingCostProc4021Tests : BaseDbTest
    {
        private const Property._PropertiesEnum ProcessingCostProperty = Property._PropertiesEnum.IS_CALC_NDS_FROM_PROCESSING_COST_PROC_4021;

        /// <summary>
        /// The two dates are one day apart: the first is on or after the day the setting starts to
        /// apply, and the second is before it.
        /// </summary>
        private static readonly DateTime OnOrAfterFlagDate = new DateTime(2026, 4, 11);
        private static readonly DateTime BeforeFlagDate = new DateTime(2026, 4, 10);
        private static readonly decimal StoimSyrValue = 75000m;
        private static readonly decimal IncludedDutyValue = 1250m;

        [TestMethod]
        public void DefaultValue_IsCalcNDSFromProcessingCostProc4021_ShouldBeTrue()
        {
            // A null value leaves the property unset, so the getter must fall back to its default,
            // which is expected to be true.
            using (new ProcessingCostPropertyScope(value: null))
            {
                Assert.IsTrue(
                    BrokerDataClasses.AppData.Properties.G47.IsCalcNDSFromProcessingCostProc4021,
                    "Настройка должна быть включена по умолчанию (когда значение не задано).");
            }
        }

        [TestMethod]
        public void CalcNDS_Proc4021_FlagOn_OnOrAfterDate_TaxBaseEqualsStoimSyr()
        {
            using (new ProcessingCostPropertyScope(value: true))
            {
                var goody = CreateProc4021Goody(OnOrAfterFlagDate, StoimSyrValue);
                AddMainNds(goody);
                AddIncludedDuty(goody, IncludedDutyValue);

                goody.CalcNDS();

                var nds = FindMainNds(goody);
                Assert.IsNotNull(nds, "Основная строка НДС не найдена.");
                Assert.AreEqual(
                    StoimSyrValue,
                    nds.TaxBase,
                    "При включенной настройке основа НДС должна равняться только StoimSyr.");
            }
        }

        [TestMethod]
        public void DoPrefNDS_Proc4021_IpPreference_FlagOn_OnOrAfterDate_TaxBaseStaysStoimSyr()
        {
            using (new ProcessingCostPropertyScope(value: true))
            {
                var goody = CreateProc4021Goody(OnOrAfterFlagDate, StoimSyrValue);
                // The goods item gets the ИП preference with Koef 0 before the private DoPrefNDS
                // is called below.
                goody.g36.NDS.Assign("ИП");
                goody.g36.NDS.Koef = 0;

                var nds = AddMainNds(goody);
                // Unlike AddIncludedDuty, this line uses payment code УН; with the setting on, it
                // must not raise the base above 75000.
                AddConditionalDuty(goody, IncludedDutyValue);

                goody.CalcNDS();
                // This first assert pins the base at 75000 after CalcNDS, so any later change can
                // only come from DoPrefNDS.
                Assert.AreEqual(
                    StoimSyrValue,
                    nds.TaxBase,
                    "Контроль сценария: до обработки преференции CalcNDS должен оставить основу только из StoimSyr.");

                InvokeDoPrefNds(goody, nds, nds.TaxBase);

                Assert.AreEqual(
                    StoimSyrValue,
                    nds.TaxBase,
                    "Преференция ИП не должна добавлять УН-платежи к основе НДС, когда включена настройка 4021.");
            }
        }

        [TestMethod]
        public void CalcNDS_Proc4021_FlagOff_OnOrAfterDate_TaxBaseIncludesOtherPayments()
        {
            using (new ProcessingCostPropertyScope(value: false))
            {
                var goody = CreateProc4021Goody(OnOrAfterFlagDate, StoimSyrValue);
                AddMainNds(goody);
                AddIncludedDuty(goody, IncludedDutyValue);

                goody.CalcNDS();

                var nds = FindMainNds(goody);
                Assert.IsNotNull(nds, "Основная строка НДС не найдена.");
                Assert.AreEqual(
                    StoimSyrValue + IncludedDutyValue,
                    nds.TaxBase,
                    "При выключенной настройке основа НДС должна учитывать прочие платежи.");
            }
        }

        [TestMethod]
        public void CalcNDS_Proc4021_FlagOn_BeforeDate_TaxBaseIncludesOtherPayments()
        {
            using (new ProcessingCostPropertyScope(value: true))
            {
                var goody = CreateProc4021Goody(BeforeFlagDate, StoimSyrValue);
                AddMainNds(goody);
                AddIncludedDuty(goody, IncludedDutyValue);

                goody.CalcNDS();

                var nds = FindMainNds(goody);
                Assert.IsNotNull(nds, "Основная строка НДС не найдена.");
                Assert.AreEqual(
                    StoimSyrValue + IncludedDutyValue,
                    nds.TaxBase,
                    "До 11.04.2026 настройка не должна применяться.");
            }
        }

        [TestMethod]
        public void CalcNDS_NotProc4021_FlagOn_OnOrAfterDate_TaxBaseUnchanged()
        {
            using (new ProcessingCostPropertyScope(value: true))
            {
                var goody = CreateProc4021Goody(OnOrAfterFlagDate, StoimSyrValue);
                // Replacing the second procedure part "21" with "00" takes the item out of
                // procedure 4021. The setting must then not apply, and the base must differ from
                // StoimSyr alone.
                goody.g37.G37_2 = "00";

                AddMainNds(goody);
                AddIncludedDuty(goody, IncludedDutyValue);

                goody.CalcNDS();

                var nds = FindMainNds(goody);
                Assert.IsNotNull(nds, "Основная строка НДС не найдена.");
                Assert.AreNotEqual(
                    StoimSyrValue,
                    nds.TaxBase,
                    "Настройка должна применяться только к процедуре 4021.");
            }
        }

        private static G47Item FindMainNds(GTDGoody goody)
        {
            // Returns the first COMMON line with payment type NDS, or null when there is none; the
            // tests assert that it is not null.
            return goody.g47.List.FirstOrDefault(i =>
                i.ItemType == G47ItemType.COMMON &&
                i.PaymentType == PaymentType.NDS);
        }

        private static G47Item AddMainNds(GTDGoody goody)
        {
            // The main VAT line uses rate 12, matching the SelectedNDS set in CreateProc4021Goody.
            var item = new G47Item(goody)
            {
                PaymentModeCode = "5060",
                PaymentCode = "ИУ", 
                ItemType = G47ItemType.COMMON,
                PaymentType = PaymentType.NDS,
                Rate = 12m
            };
            goody.g47.List.Add(item);
            return item;
        }

        private static void AddConditionalDuty(GTDGoody goody, decimal paymentAmount)
        {
            var item = new G47Item(goody)
            {
                PaymentModeCode = "2010",
                PaymentCode = "УН",
                ItemType = G47ItemType.COMMON,
                PaymentType = PaymentType.PaymentAmount,
                RateTotal = paymentAmount
            };
            goody.g47.List.Add(item);
        }

        private static void AddIncludedDuty(GTDGoody goody, decimal paymentAmount)
        {
            // This is a fixed-amount payment line with code ИУ. The flag-off and before-date tests
            // expect CalcNDS to add it to the base: 75000 + 1250 = 76250.
            var item = new G47Item(goody)
            {
                PaymentModeCode = "2010",
                PaymentCode = "ИУ", 
                ItemType = G47ItemType.COMMON,
                PaymentType = PaymentType.PaymentAmount,
                RateTotal = paymentAmount
            };
            goody.g47.List.Add(item);
        }

        private static void InvokeDoPrefNds(GTDGoody goody, G47Item nds, decimal all)
        {
            // DoPrefNDS is private, so it is looked up by name with instance and non-public
            // binding flags. The arguments are passed by position and must match its parameter
            // list.
            var method = typeof(GTDGoody).GetMethod("DoPrefNDS", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.IsNotNull(method, "Не найден приватный метод DoPrefNDS.");
            method.Invoke(goody, new object[] { nds, goody.g36.NDS, all, true });
        }

        private static GTDGoody CreateProc4021Goody(DateTime gtdDate, decimal stoimSyr)
        {
            // The declaration and its first goods item are marked not loaded while their fields
            // are filled, and marked loaded again at the end, in that order.
            var gtd = new GTD(null, null) { IsLoaded = false };
            gtd.DateCalculate = gtdDate;
            gtd.gA.Date = gtdDate;
            // Export direction, regime 40 and G37 parts "40", "21" and "000" set up the procedure
            // 4021 case the tests need.
            gtd.Regime.Direction = Direction.Export;
            gtd.Regime.RegimeCode = "40";
            // Automatic G47 calculation is off; each test adds the payment lines it needs through
            // the Add helpers.
            gtd.AutoCalcG47 = false;

            var goody = gtd.Goodys[0];
            goody.IsLoaded = false;
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100m;
            goody.g37.G37_1 = "40";
            goody.g37.G37_2 = "21";
            goody.g37.G37_3 = "000";
            goody.g31.StoimSyr = stoimSyr;
            goody.SelectedNDS = 12m;
            goody.IsLoaded = true;

            gtd.IsLoaded = true;

            return goody;
        }

        private sealed class ProcessingCostPropertyScope : IDisposable
        {
            /// <summary>
            /// Holds the property value found on entry so Dispose can put it back, keeping this
            /// global setting from carrying over into other tests.
            /// </summary>
            private readonly object _previous;

            public ProcessingCostPropertyScope(object value)
            {
                _previous = PropertiesData.GetValue(ProcessingCostProperty);
                PropertiesData.SetValue(ProcessingCostProperty, value);
            }

            public void Dispose()
            {
                PropertiesData.SetValue(ProcessingCostProperty, _previous);
            }
        }
    }
}
