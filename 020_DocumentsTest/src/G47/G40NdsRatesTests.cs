/*
 * Unit tests for how CalcG47Lines and GetNDSRates pick the NDS rate of a goods item, depending on
 * the procedure in g37, the movement type in g7, the dates of the g40 entries and the G47
 * settings. Each test builds a GTD and goody through the private factory helpers and runs the
 * calculation inside IDisposable scopes. These scopes overwrite shared static state: the G47
 * settings in AppData.Properties, the rate list in NdsRatesContext's private static fields, and
 * UIService.SelectRatesDelegate. Every scope saves the old values when it is constructed and
 * writes them back in Dispose, so each calculation and assertion must stay inside the using
 * blocks. The baseline test calculates each scenario twice, once with the factory's SelectedNDS
 * and once with a rate from LegacyProductionNdsBaseline, and collects the g47 differences before
 * failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using global::Core;
using Sector.Core;
using UnitTests;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using FluentAssertions;

namespace DocumentsTest.G47
{
	[TestClass]
	public partial class G40NdsRatesTests : BaseDbTest
	{
		/// <summary>
		/// Reflection handles to NdsRatesContext's private static rate list and load date, used by
		/// SyncLegacyBaselineRatesFromCurrentContext. GetField returns null if no field of that
		/// name exists, and the later GetValue call then throws NullReferenceException.
		/// </summary>
		private static readonly FieldInfo NdsRatesFieldForLegacySync = typeof(NdsRatesContext).GetField("_rates", BindingFlags.NonPublic | BindingFlags.Static);
		private static readonly FieldInfo NdsLoadedDateFieldForLegacySync = typeof(NdsRatesContext).GetField("_loadedDate", BindingFlags.NonPublic | BindingFlags.Static);

		[TestMethod]
		public void CalcStzNds_G7Vdt_UsesG40DateBefore2026()
		{
			// Custom NDS of 5% is switched on, yet the expected 12% comes from the g40 document
			// date 2025-12-31, not from that setting or from the declaration date 2026-02-01. No
			// NdsBaseRatesScope wraps this test, so it uses whatever rates NdsRatesContext already
			// holds.
			using (new G47SettingsScope(useCustomNds: true, nds: 5, isCalcFromG40: true))
			{
				var goody = CreateStzGoody(new DateTime(2026, 2, 1), new DateTime(2025, 12, 31));
				goody.CalcG47Lines(true);

				var ndsItem = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);

				Assert.IsNotNull(ndsItem, "Ожидалась строка НДС после STZ пересчета");
				Assert.AreEqual(12m, ndsItem.Rate, "Ставка НДС должна определяться датой в графе 40 (до 2026 — 12%)");
			}
		}

		[TestMethod]
		public void CalcStzNds_G7Vdt_UsesG40DateFrom2026()
		{
			// NdsBaseRatesScope supplies two base rates, 12% up to 2025-12-31 and 16% from
			// 2026-01-01. The expected rate therefore depends on that scope, not on stored rates.
			using (new G47SettingsScope(useCustomNds: true, nds: 5, isCalcFromG40: true))
			using (new NdsBaseRatesScope())
			{
				// The dates are swapped compared with the previous test: the declaration is in
				// 2025 and the g40 document is dated 2026-01-01, so the 16% period applies.
				var goody = CreateStzGoody(new DateTime(2025, 12, 1), new DateTime(2026, 1, 1));
				goody.CalcG47Lines(true);

				var ndsItem = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);

				Assert.IsNotNull(ndsItem, "Ожидалась строка НДС после STZ пересчета");
				Assert.AreEqual(16m, ndsItem.Rate, "Ставка НДС должна определяться датой в графе 40 (с 2026 - 16%)");
			}
		}

		[TestMethod]
		public void CalcStzNds_G7Vdt_MultipleG40Lines_UsesRatePerLine()
		{
			using (new G47SettingsScope(useCustomNds: true, nds: 5, isCalcFromG40: true))
			using (new NdsBaseRatesScope())
			{
				// The first date is the declaration date and the other two become g40 lines dated
				// 2025-12-31 and 2026-01-01. Each line is expected to produce its own NDS row,
				// with LineNumber 1 at 12% and LineNumber 2 at 16%.
				var goody = CreateStzGoodyWithG40Lines(
					new DateTime(2026, 2, 1),
					new DateTime(2025, 12, 31),
					new DateTime(2026, 1, 1));
				goody.CalcG47Lines(true);

				var ndsItems = goody.g47.List
					.Where(s => s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds)
					.ToList();

				Assert.AreEqual(2, ndsItems.Count, "Для двух строк в графе 40 должно быть две строки НДС");

				var firstLine = ndsItems.FirstOrDefault(s => s.LineNumber == 1);
				var secondLine = ndsItems.FirstOrDefault(s => s.LineNumber == 2);

				Assert.IsNotNull(firstLine, "Ожидалась строка НДС для первой записи графы 40");
				Assert.IsNotNull(secondLine, "Ожидалась строка НДС для второй записи графы 40");

				Assert.AreEqual(12m, firstLine.Rate, "Первая строка графы 40 должна дать ставку НДС 12%");
				Assert.AreEqual(16m, secondLine.Rate, "Вторая строка графы 40 должна дать ставку НДС 16%");
			}
		}

		[TestMethod]
		public void CalcStzNds_KoefZero_CreatesUnAndUmLines()
		{
			// Custom NDS is off and the setting holds 16, while IsCalcFromG40 is on.
			using (new G47SettingsScope(
				useCustomNds: false,
				nds: 16,
				isCalcFromG40: true))
			{
				var goody = CreateStzGoody(
					new DateTime(2026, 2, 1),
					new DateTime(2025, 12, 31));

				// The case under test is a zero coefficient with code ГП on g36.NDS and
				// SelectedNDS 0. The assertions expect it to split into a main УН row with a
				// positive rate and amount, and a preferential УМ row with amount 0.
				goody.g36.NDS.Code = "ГП";
				goody.g36.NDS.Koef = 0;
				goody.SelectedNDS = 0;

				goody.CalcG47Lines(true);

				var ndsItems = goody.g47.List
					.Where(s => s.PaymentType == PaymentType.Nds)
					.ToList();

				var mainNdsItem = ndsItems.FirstOrDefault(s => s.ItemType == G47ItemType.Nds);
				var preferentialNdsItem = ndsItems.FirstOrDefault(s => s.ItemType == G47ItemType.PreferentialNds);

				Assert.IsNotNull(mainNdsItem, "Ожидалась основная строка НДС.");
				Assert.IsNotNull(preferentialNdsItem, "Ожидалась преференциальная строка НДС.");
				Assert.AreEqual(2, ndsItems.Count, "Для Koef=0 должно быть две строки НДС (УН и УМ).");
				Assert.AreEqual("УН", mainNdsItem.PaymentCode, "Основная строка НДС должна иметь PaymentCode 'УН'.");
				Assert.AreEqual("УМ", preferentialNdsItem.PaymentCode, "Преференциальная строка НДС должна иметь PaymentCode 'УМ'.");
				Assert.IsTrue(mainNdsItem.Rate > 0, "Ставка НДС в основной строке должна быть > 0.");
				Assert.IsTrue(mainNdsItem.PaymentAmount > 0, "Сумма НДС в основной строке должна быть > 0.");
				Assert.AreEqual(0m, preferentialNdsItem.PaymentAmount, "Сумма НДС в строке УМ должна быть 0.");
			}
		}

		#region G40 proc calculation

		[TestMethod]
		public void CalcNds_G40_00_WhenCalcFromG40Enabled_UsesG40Rate()
		{
			using (new G47SettingsScope(useCustomNds: true, nds: 5, isCalcFromG40: true))
			{
				var goody = CreateGoodyWithG40(new DateTime(2026, 2, 1),
					new DateTime(2025, 12, 31),
					"40", "00", "ВДТ");
				// SelectedNDS 20 is set after construction to show that, for 40-00 with ВДТ,
				// neither it nor the 5% setting decides the rate. The expected 12% matches the g40
				// date 2025-12-31.
				goody.SelectedNDS = 20;
				goody.CalcG47Lines(true);

				var ndsItem = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);

				Assert.IsNotNull(ndsItem, "Ожидалась строка НДС при процедуре 40-00 с ВДТ");
				Assert.AreEqual(12m, ndsItem.Rate, "Ставка НДС должна определяться датой в графе 40 (до 2026 - 12%)");
			}
		}

		[TestMethod]
		public void CalcNds_G7Vdt_NonStz_UsesG40DateBefore2026()
		{
			// IsCalcFromG40 is off here, but g7 is ВДТ, so the expected rate still follows the g40
			// date.
			using (new G47SettingsScope(useCustomNds: true, nds: 5, isCalcFromG40: false))
			{
				var goody = CreateGoodyWithG40(new DateTime(2026, 2, 1), new DateTime(2025, 12, 31),
					"40", "00", "ВДТ");
				goody.CalcG47Lines(true);

				var ndsItem = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);

				Assert.IsNotNull(ndsItem, "Ожидалась строка НДС при процедуре 40-00 с ВДТ");
				Assert.AreEqual(12m, ndsItem.Rate, "Ставка НДС должна определяться датой в графе 40 (до 2026 - 12%)");
			}
		}

		[TestMethod]
		public void CalcNds_G7Vdt_NonStz_UsesG40DateFrom2026()
		{
			using (new G47SettingsScope(useCustomNds: true, nds: 5, isCalcFromG40: false))
			using (new NdsBaseRatesScope())
			{
				// The declaration falls in 2025 and the g40 document on 2026-01-01, giving 16%
				// from NdsBaseRatesScope.
				var goody = CreateGoodyWithG40(new DateTime(2025, 12, 1), new DateTime(2026, 1, 1),
					"40", "00", "ВДТ");
				goody.CalcG47Lines(true);

				var ndsItem = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);

				Assert.IsNotNull(ndsItem, "Ожидалась строка НДС при процедуре 40-00 с ВДТ");
				Assert.AreEqual(16m, ndsItem.Rate, "Ставка НДС должна определяться датой в графе 40 (с 2026 - 16%)");
			}
		}

		[TestMethod]
		public void CalcNds_G7NonVdt_NonStz_UsesSelectedRate()
		{
			// Procedure 40-53 without ВДТ, with the 4053 flag on. The expected 12 is neither the
			// goody's SelectedNDS of 20 nor the 5% setting; it equals the base rate for the g40
			// date 2025-12-31.
			using (new G47SettingsScope(useCustomNds: true, nds: 5, isCalcFromG40: false, isCalcFromG40Proc4053: true))
			{
				var goody = CreateGoodyWithG40(new DateTime(2026, 2, 1), new DateTime(2025, 12, 31),
					"40", "53", "");
				goody.CalcG47Lines(true);

				var ndsItem = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);

				Assert.IsNotNull(ndsItem, "Ожидалась строка НДС при процедуре 40-53 без ВДТ");
				Assert.AreEqual(12m, ndsItem.Rate, "Без ВДТ ставка НДС должна быть выбранной");
			}
		}

		[TestMethod]
		public void GetNdsRates_Recalculate_G40Procedure_UsesG40Date()
		{
			using (new G47SettingsScope(useCustomNds: true, nds: 5, isCalcFromG40: false, isCalcFromG40Proc4053: true))
			{
				var goody = CreateGoodyWithG40(new DateTime(2026, 2, 1), new DateTime(2025, 12, 31),
					"40", "53", "");
				// GetNDSRates(true) is called directly instead of CalcG47Lines, to check that this
				// entry point also takes the rate from the g40 date.
				goody.GetNDSRates(true);

				var ndsItem = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);

				Assert.IsNotNull(ndsItem, "Ожидалась строка НДС после пересчета");
				Assert.AreEqual(12m, ndsItem.Rate, "При пересчете ставка НДС должна определяться датой в графе 40");
			}
		}

		[TestMethod]
		public void RecalcG47_WhenG7ChangesToVdt_UsesG40Rate()
		{
			// The nds setting of 20 equals the SelectedNDS that CreateMainGoodyWithG40 sets, so
			// the first assertion cannot tell the setting from the selection.
			using (new G47SettingsScope(useCustomNds: true, nds: 20, isCalcFromG40: false))
			{
				GTDGoody goody;
				// CreateMainGoodyWithG40 returns the GTD so the test can change g7 on it later;
				// the goody is the GTD's own first item.
				var gtd = CreateMainGoodyWithG40(new DateTime(2026, 2, 1), new DateTime(2025, 12, 31), "40", "00", "", out goody);
				goody.CalcG47Lines(true);

				var ndsItemBefore = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);

				Assert.IsNotNull(ndsItemBefore, "Ожидалась строка НДС до смены графы 7");
				Assert.AreEqual(20m, ndsItemBefore.Rate, "До ВДТ ставка НДС должна быть выбранной");

				// No CalcG47Lines call follows the g7 change, because the test expects assigning
				// g7 on the GTD to recalculate g47 of its goody by itself.
				// EnsureMovementTypeExists is called first with the GTD date and the code ВДТ.
				EnsureMovementTypeExists(gtd.gA.Date, "ВДТ");
				gtd.g7 = "ВДТ";

				var ndsItemAfter = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);

				Assert.IsNotNull(ndsItemAfter, "Ожидалась строка НДС после смены графы 7 на ВДТ");
				Assert.AreEqual(12m, ndsItemAfter.Rate, "После ВДТ ставка НДС должна определяться датой графы 40");
			}
		}

		[TestMethod]
		public void RecalcG47_WhenG7ChangesFromVdt_UsesSelectedRate()
		{
			using (new G47SettingsScope(useCustomNds: true, nds: 20, isCalcFromG40: false))
			{
				GTDGoody goody;
				// The dates are reversed compared with the previous test (declaration 2025-02-01,
				// g40 2026-12-31), so under ВДТ the expected rate is 16%. No NdsBaseRatesScope
				// wraps this test.
				var gtd = CreateMainGoodyWithG40(new DateTime(2025, 2, 1), new DateTime(2026, 12, 31),
					"40", "00", "ВДТ", out goody);

				goody.CalcG47Lines(true);

				var ndsItemBefore = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);

				Assert.IsNotNull(ndsItemBefore, "Ожидалась строка НДС до смены графы 7");
				Assert.AreEqual(16m, ndsItemBefore.Rate, "При ВДТ ставка НДС должна определяться датой графы 40");

				// Clearing g7 drops ВДТ, and the next assertion expects the SelectedNDS of 20 from
				// the factory.
				gtd.g7 = "";

				var ndsItemAfter = goody.g47.List.FirstOrDefault(s =>
					s.ItemType == G47ItemType.Nds && s.PaymentType == PaymentType.Nds);
				Assert.IsNotNull(ndsItemAfter, "Ожидалась строка НДС после смены графы 7");
				Assert.AreEqual(20m, ndsItemAfter.Rate, "После снятия ВДТ ставка НДС должна быть установленной из CreateMainGoodyWithG40");
			}
		}

		#endregion

		#region SelectRates regression

		[TestMethod]
		public void SelectRates_NonG40Procedure_CalcG47Lines_InvokedOnce()
		{
			var date = new DateTime(2024, 1, 15);
			// All SelectRates tests share one setup. ReducedNdsRatesScope installs a 5% rate for
			// TNVED prefix 2203 tied to document code 01101, AddG44Document adds that code to g44,
			// and g33 2203000100 matches the prefix, so both a reduced rate and a base rate are on
			// offer. SelectRatesCounterScope answers with 5% and counts NDS prompts. This case is
			// 40-00 without ВДТ and no G40 flags, and exactly one prompt is expected.
			using (new G47SettingsScope(false, 0, false))
			using (new ReducedNdsRatesScope(date, "2203", 5m, "01101"))
			using (var counter = new SelectRatesCounterScope(5m))
			{
				var goody = CreateGoodyWithG40(date, date, "40", "00", "");
				AddG44Document(goody, "01101");

				goody.CalcG47Lines(true);

				Assert.AreEqual(1, counter.NdsSelections,
						"Окно выбора ставки НДС должно открываться один раз.");
			}
		}

		[TestMethod]
		public void SelectRates_G40Procedure_DoesNotOpen()
		{
			var date = new DateTime(2024, 1, 15);
			// Same setup with procedure 40-53 and the 4053 flag on; no prompt is expected.
			using (new G47SettingsScope(useCustomNds: false, nds: 0, isCalcFromG40: false, isCalcFromG40Proc4053: true))
			using (new ReducedNdsRatesScope(date, "2203", 5m, "01101"))
			using (var counter = new SelectRatesCounterScope(5m))
			{
				var goody = CreateGoodyWithG40(date, date, "40", "53", "");
				AddG44Document(goody, "01101");

				goody.CalcG47Lines(true);

				Assert.AreEqual(0, counter.NdsSelections,
						"Для процедур с расчетом от графы 40 окно выбора ставки НДС не должно открываться.");
			}
		}

		[TestMethod]
		public void SelectRates_G40Procedure_From_GA_Open()
		{
			var date = new DateTime(2024, 1, 15);
			// Same as the previous test but with the 4053 flag off, which is expected to bring the
			// prompt back exactly once.
			using (new G47SettingsScope(useCustomNds: false, nds: 0, isCalcFromG40: false))
			using (new ReducedNdsRatesScope(date, "2203", 5m, "01101"))
			using (var counter = new SelectRatesCounterScope(5m))
			{
				var goody = CreateGoodyWithG40(date, date, "40", "53", "");
				AddG44Document(goody, "01101");

				goody.CalcG47Lines(true);

				Assert.AreEqual(1, counter.NdsSelections,
						"Для процедур с расчетом от графы 40 окно выбора ставки НДС должно открываться 1 раз.");
			}
		}

		[TestMethod]
		public void SelectRates_StzProcedure_MultipleG40Lines_DoesNotOpen()
		{
			var date = new DateTime(2024, 1, 15);
			// IsCalcFromG40 is on, with the 40-77 ВДТ goody and g40 lines dated 2023-12-31 and
			// 2024-01-01. The base rate from ReducedNdsRatesScope is 12% for its date 2024-01-15.
			// No prompt is expected.
			using (new G47SettingsScope(useCustomNds: false, nds: 0, isCalcFromG40: true))
			using (new ReducedNdsRatesScope(date, "2203", 5m, "01101"))
			using (var counter = new SelectRatesCounterScope(5m))
			{
				var goody = CreateStzGoodyWithG40Lines(
						date,
						new DateTime(2023, 12, 31),
						new DateTime(2024, 1, 1));
				AddG44Document(goody, "01101");

				goody.CalcG47Lines(true);

				Assert.AreEqual(0, counter.NdsSelections,
						"При STZ расчете окно выбора ставки НДС не должно открываться, даже с несколькими строками графы 40.");
			}
		}

		[TestMethod]
		public void SelectRates_G7Vdt_DoesNotOpen()
		{
			var date = new DateTime(2024, 1, 15);
			// g7 ВДТ with 40-00 and no G40 flags; no prompt is expected.
			using (new G47SettingsScope(useCustomNds: false, nds: 0, isCalcFromG40: false))
			using (new ReducedNdsRatesScope(date, "2203", 5m, "01101"))
			using (var counter = new SelectRatesCounterScope(5m))
			{
				var goody = CreateGoodyWithG40(date, date, "40", "00", "ВДТ");
				AddG44Document(goody, "01101");

				goody.CalcG47Lines(true);

				Assert.AreEqual(0, counter.NdsSelections,
						"При ВДТ окно выбора ставки НДС не должно открываться.");
			}
		}

		#endregion

		[TestMethod]
		public void CurrentG40NdsScenarios_MatchLegacyProductionBaselineFromCommit()
		{
				// Mismatches from all four scenarios are gathered and reported together in one
				// Assert.Fail, so one differing scenario does not hide the others.
				var mismatches = new List<string>();

			// Every scenario uses custom NDS 20 and varies the procedure, g7, the 4053 flag and
			// which of the two dates falls in 2026.
			RunScenario(
				scenarioName: "vdt_4000_g40_2025",
				gtdDate: new DateTime(2026, 2, 1),
				g40DocDate: new DateTime(2025, 12, 31),
				g37_1: "40", g37_2: "00", g7: "ВДТ",
				useCustomNds: true, customNds: 20,
				isCalcFromG40: false,
				isCalcFromG40Proc4053: false,
				mismatches: mismatches);

			RunScenario(
				scenarioName: "vdt_4000_g40_2026",
				gtdDate: new DateTime(2025, 2, 1),
				g40DocDate: new DateTime(2026, 1, 1),
				g37_1: "40", g37_2: "00", g7: "ВДТ",
				useCustomNds: true, customNds: 20,
				isCalcFromG40: false,
				isCalcFromG40Proc4053: false,
				mismatches: mismatches);

			RunScenario(
				scenarioName: "nonvdt_4053_from_g40",
				gtdDate: new DateTime(2026, 2, 1),
				g40DocDate: new DateTime(2025, 12, 31),
				g37_1: "40", g37_2: "53", g7: string.Empty,
				useCustomNds: true, customNds: 20,
				isCalcFromG40: false,
				isCalcFromG40Proc4053: true,
				mismatches: mismatches);

			RunScenario(
				scenarioName: "nonvdt_4053_from_ga",
				gtdDate: new DateTime(2026, 2, 1),
				g40DocDate: new DateTime(2025, 12, 31),
				g37_1: "40", g37_2: "53", g7: string.Empty,
				useCustomNds: true, customNds: 20,
				isCalcFromG40: false,
				isCalcFromG40Proc4053: false,
				mismatches: mismatches);

			if (mismatches.Count > 0)
			{
				Assert.Fail("Current vs legacy production baseline mismatches:" + Environment.NewLine + string.Join(Environment.NewLine, mismatches));
			}
		}

		/// <summary>
		/// Builds two identical goodies for one scenario and compares their g47 results. The goody
		/// named goodyLegacy is calculated with the factory's SelectedNDS of 20. The one named
		/// goodyCurrent first receives the value returned by
		/// LegacyProductionNdsBaseline.PredictSelectedNds. Both run under NdsBaseRatesScope, so the
		/// 12%/16% base rates apply.
		/// </summary>
		private static void RunScenario(
			string scenarioName,
			DateTime gtdDate,
			DateTime g40DocDate,
			string g37_1,
			string g37_2,
			string g7,
			bool useCustomNds,
			decimal customNds,
			bool isCalcFromG40,
			bool isCalcFromG40Proc4053,
			List<string> mismatches)
		{
			using (new G47SettingsScope(
				useCustomNds, customNds, isCalcFromG40,
				isCalcFromG40Proc4053))
			using (new NdsBaseRatesScope())
			{
				var goodyLegacy = CreateGoodyWithG40(gtdDate, g40DocDate, g37_1, g37_2, g7);
				var goodyCurrent = CreateGoodyWithG40(gtdDate, g40DocDate, g37_1, g37_2, g7);

				// The static autorate list is cleared before each calculation, so both goodies
				// start from the same empty list.
				BrokerDataClasses.Rates.list_autorate.Clear();

				goodyLegacy.CalcG47Lines(true);
				// Runs before PredictSelectedNds, so the baseline has already been given
				// NdsRatesContext's rates for the declaration date when it predicts.
				SyncLegacyBaselineRatesFromCurrentContext(gtdDate);
				var sprCurrency = (sprCurrency)AppData.Dictionarys.GetDictionary(12);
				var sprUnits = (sprUnits)AppData.Dictionarys.GetDictionary(2);

				var legacySelectedNds = LegacyProductionNdsBaseline.PredictSelectedNds(
						goodyCurrent,
						gtdDate,
						AppData.Properties.G47.UseCustomNDS,
						AppData.Properties.G47.NDS,
						sprCurrency,
						sprUnits);
				goodyCurrent.SelectedNDS = legacySelectedNds;

				BrokerDataClasses.Rates.list_autorate.Clear();
				goodyCurrent.CalcG47Lines(true);

				try
				{
					// Compare47GTDFluent reports a difference by throwing AssertFailedException.
					// Catching it turns the failure into one prefixed line in mismatches and lets
					// the next scenario run; other exception types are not caught and end the
					// test.
					GTDComparer.Compare47GTDFluent((GTD)goodyCurrent.MainObject, (GTD)goodyLegacy.MainObject);
				}
				catch (AssertFailedException ex)
				{
					mismatches.Add($"[{scenarioName}] {ex.Message}");
				}
			}
		}

		/// <summary>
		/// Loads NdsRatesContext for the date, reads its private rate list and load date by
		/// reflection, and passes them to LegacyProductionNdsBaseline.SetupRates, each rate mapped
		/// through CloneRate. If the load date is still DateTime.MinValue after Load, the requested
		/// date is used instead; for example, Load(2026-02-01) leaving MinValue gives SetupRates
		/// with 2026-02-01.
		/// </summary>
		private static void SyncLegacyBaselineRatesFromCurrentContext(DateTime date)
		{
			NdsRatesContext.Load(date);
			var rates = (List<RateInfo>)NdsRatesFieldForLegacySync.GetValue(null);
			var loadedDate = (DateTime)NdsLoadedDateFieldForLegacySync.GetValue(null);

			LegacyProductionNdsBaseline.SetupRates(loadedDate == DateTime.MinValue ? date : loadedDate, rates.Select(LegacyProductionNdsBaseline.CloneRate).ToList());
		}

		private static GTDGoody CreateStzGoody(DateTime gtdDate, DateTime g40DocDate)
		{
			// Goodies from this helper always use procedure 40-77 with g7 ВДТ; everything else
			// comes from CreateGoodyWithG40.
			return CreateGoodyWithG40(gtdDate, g40DocDate, "40", "77", "ВДТ");
		}

		/// <summary>
		/// Builds one goody with one g40 line per date. The first date goes through CreateStzGoody,
		/// and each later date adds a DocG40 with the same TNVED code, cost and weights, so two
		/// dates give two lines. A null or empty array throws ArgumentException before anything is
		/// built.
		/// </summary>
		private static GTDGoody CreateStzGoodyWithG40Lines(DateTime gtdDate, params DateTime[] g40DocDates)
		{
			if (g40DocDates == null || g40DocDates.Length == 0)
			{
				throw new ArgumentException("At least one G40 date is required.", nameof(g40DocDates));
			}

			var goody = CreateStzGoody(gtdDate, g40DocDates[0]);

			for (var i = 1; i < g40DocDates.Length; i++)
			{
				goody.g40.List.Add(new DocG40(goody)
				{
					TNVEDCode = "2203000100",
					DocDate = g40DocDates[i],
					CustomsCost = 1000m,
					NetWeight = 100m,
					NetWeightQuantity = 100m,
					IsCalculatable = true
				});
			}

			return goody;
		}

		/// <summary>
		/// Builds a standalone export GTD with regime 40 and AutoCalcG47 on. It then creates a new
		/// GTDGoody on it with TNVED 2203000100, customs value 1000, g38 100, SelectedNDS 20 and
		/// one calculatable g40 line dated g40DocDate. gA.Date is set in the initializer before
		/// SetKztRate, which copies that date into the KZT entry.
		/// </summary>
		private static GTDGoody CreateGoodyWithG40(DateTime gtdDate, DateTime g40DocDate,
			string g37_1, string g37_2, string g7)
		{
			var gtd = new GTD(null, null)
			{
				IsLoaded = false,
				gA = { Date = gtdDate },
				Regime = { Direction = Direction.Export, RegimeCode = "40" },
				g7 = g7,
				AutoCalcG47 = true,
			};
			SetKztRate(gtd);
			gtd.IsLoaded = true;

			var goody = new GTDGoody(gtd) { IsLoaded = false };
			goody.g33 = "2203000100";
			goody.g45 = 1000m;
			goody.g38 = 100m;
			goody.g37.G37_1 = g37_1;
			goody.g37.G37_2 = g37_2;
			goody.SelectedNDS = 20;
			goody.IsLoaded = true;
			goody.SelectedSborMethod = 1;
			goody.SelectedSborOsn = 0m;
			goody.SelectedSborDop = 0m;
			goody.SelectedSborRateDisplay = string.Empty;
			goody.g40.List.Add(new DocG40(goody)
			{
				TNVEDCode = "2203000100",
				DocDate = g40DocDate,
				CustomsCost = 1000m,
				NetWeight = 100m,
				NetWeightQuantity = 100m,
				IsCalculatable = true
			});

			return goody;
		}

		/// <summary>
		/// Like CreateGoodyWithG40, but uses the goody the GTD already holds at Goodys[0], so later
		/// changes to gtd.g7 act on a goody the GTD owns. The g40 list is cleared first so it ends
		/// with exactly one line. Both IsLoaded flags stay false until every field is set, and are
		/// then raised goody first, GTD last.
		/// </summary>
		private static GTD CreateMainGoodyWithG40(DateTime gtdDate, DateTime g40DocDate,
			string g37_1, string g37_2, string g7, out GTDGoody goody)
		{
			var gtd = new GTD(null, null) { IsLoaded = false };
			gtd.gA.Date = gtdDate;
			gtd.Regime.Direction = Direction.Export;
			gtd.Regime.RegimeCode = "40";
			gtd.g7 = g7;
			gtd.AutoCalcG47 = true;
			SetKztRate(gtd);

			goody = gtd.Goodys[0];
			goody.IsLoaded = false;
			goody.g33 = "2203000100";
			goody.g45 = 1000m;
			goody.g38 = 100m;
			goody.g37.G37_1 = g37_1;
			goody.g37.G37_2 = g37_2;
			goody.SelectedNDS = 20;
			goody.SelectedSborMethod = 1;
			goody.SelectedSborOsn = 0m;
			goody.SelectedSborDop = 0m;
			goody.SelectedSborRateDisplay = string.Empty;
			goody.g40.List.Clear();
			goody.g40.List.Add(new DocG40(goody)
			{
				TNVEDCode = "2203000100",
				DocDate = g40DocDate,
				CustomsCost = 1000m,
				NetWeight = 100m,
				NetWeightQuantity = 100m,
				IsCalculatable = true
			});
			goody.IsLoaded = true;
			gtd.IsLoaded = true;

			return gtd;
		}

		/// <summary>
		/// Replaces any g44 entries with a single document carrying the given code; the SelectRates
		/// tests pass the same code as ReducedNdsRatesScope's docCode.
		/// </summary>
		private static void AddG44Document(GTDGoody goody, string documentCode)
		{
			goody.g44.List.Clear();
			goody.g44.List.Add(new G44_Data(goody) { DocumentCode = documentCode });
		}

		/// <summary>
		/// Устанавливает курс KZT как базовый для расчётов в тестах.
		/// </summary>
		private static void SetKztRate(GTD gtd)
		{
			// Clears the currency list and leaves one KZT entry for country 398 with base 1 and
			// rate 1, dated at gA.Date, so gA.Date must be set before this call.
			var currencyList = gtd.CurrencyList;
			currencyList.DefaultCountry = "398";
			currencyList.List.Clear();
			currencyList.List.Add(new CurrencyInfo(currencyList)
			{
				CurrencyID = Guid.NewGuid(),
				Code = "KZT",
				NameCurrency = "KZT",
				CountryCode = "398",
				CountryName = "KZ",
				Date = gtd.gA.Date,
				Base = 1,
				Rate = 1m,
				Status = CurrencyInfo.RateType.ExternalValue
			});
		}

		/// <summary>
		/// Swaps the eight G47 settings in AppData.Properties for the test's values and restores
		/// the saved values in Dispose. The five procedure flags default to false, so a scope that
		/// omits them turns them off rather than leaving them unchanged. Nested scopes restore in
		/// reverse order of their using statements.
		/// </summary>
		private sealed class G47SettingsScope : IDisposable
		{
			private readonly bool _useCustomNds;
			private readonly decimal _nds;
			private readonly bool _isCalcFromG40;
			private readonly bool _isCalcFromG40Proc4053;
			private readonly bool _isCalcFromG40Proc4070;
			private readonly bool _isCalcFromG40Proc4090;
			private readonly bool _isCalcFromG40Proc4093;
			private readonly bool _isCalcFromG40Proc4096;

			public G47SettingsScope(bool useCustomNds, decimal nds, bool isCalcFromG40,
					bool isCalcFromG40Proc4053 = false, bool isCalcFromG40Proc4070 = false, bool isCalcFromG40Proc4090 = false,
					bool isCalcFromG40Proc4093 = false, bool isCalcFromG40Proc4096 = false)
			{
				// The old values are read before anything is written, so Dispose returns the
				// settings to their state at construction.
				var settings = AppData.Properties.G47;
				_useCustomNds = settings.UseCustomNDS;
				_nds = settings.NDS;
				_isCalcFromG40 = settings.IsCalcFromG40;
				_isCalcFromG40Proc4053 = settings.IsCalcFromG40Proc4053;
				_isCalcFromG40Proc4070 = settings.IsCalcFromG40Proc4070;
				_isCalcFromG40Proc4090 = settings.IsCalcFromG40Proc4090;
				_isCalcFromG40Proc4093 = settings.IsCalcFromG40Proc4093;
				_isCalcFromG40Proc4096 = settings.IsCalcFromG40Proc4096;

				settings.UseCustomNDS = useCustomNds;
				settings.NDS = nds;
				settings.IsCalcFromG40 = isCalcFromG40;
				settings.IsCalcFromG40Proc4053 = isCalcFromG40Proc4053;
				settings.IsCalcFromG40Proc4070 = isCalcFromG40Proc4070;
				settings.IsCalcFromG40Proc4090 = isCalcFromG40Proc4090;
				settings.IsCalcFromG40Proc4093 = isCalcFromG40Proc4093;
				settings.IsCalcFromG40Proc4096 = isCalcFromG40Proc4096;
			}

			public void Dispose()
			{
				var settings = AppData.Properties.G47;
				settings.UseCustomNDS = _useCustomNds;
				settings.NDS = _nds;
				settings.IsCalcFromG40 = _isCalcFromG40;
				settings.IsCalcFromG40Proc4053 = _isCalcFromG40Proc4053;
				settings.IsCalcFromG40Proc4070 = _isCalcFromG40Proc4070;
				settings.IsCalcFromG40Proc4090 = _isCalcFromG40Proc4090;
				settings.IsCalcFromG40Proc4093 = _isCalcFromG40Proc4093;
				settings.IsCalcFromG40Proc4096 = _isCalcFromG40Proc4096;
			}
		}

		/// <summary>
		/// Replaces UIService.SelectRatesDelegate with a stub that answers without UI and counts
		/// NDS requests in NdsSelections; Dispose puts the previous delegate back. For NDS it
		/// returns the first offered rate whose TaxAdvalor equals the preferred rate, otherwise the
		/// first rate, and other rate types always get the first rate. For example, with offers of
		/// 12 and 5 and a preferred rate of 5, it returns the 5 entry and NdsSelections becomes 1.
		/// </summary>
		private sealed class SelectRatesCounterScope : IDisposable
		{
			private readonly BrokerDataClasses.SelectRates _previous;
			private readonly decimal _preferredRate;

			public int NdsSelections { get; private set; }

			public SelectRatesCounterScope(decimal preferredRate)
			{
				_preferredRate = preferredRate;
				_previous = BrokerDataClasses.UIService.SelectRatesDelegate;
				BrokerDataClasses.UIService.SelectRatesDelegate = (type, num, tnved, rates) =>
				{
					if (type == RateType.Nds)
					{
						NdsSelections++;
						return rates.FirstOrDefault(r => r.TaxAdvalor == _preferredRate) ?? rates[0];
					}

					return rates[0];
				};
			}

			public void Dispose()
			{
				BrokerDataClasses.UIService.SelectRatesDelegate = _previous;
			}
		}

		/// <summary>
		/// Overwrites NdsRatesContext's private static rate list in place with two entries: a
		/// reduced rate for one TNVED prefix and document code, and the base rate for the given
		/// date. It also sets the load date to that day. The previous list contents and load date
		/// are snapshotted and written back in Dispose; _isTestRatesInjected is neither read nor
		/// changed here.
		/// </summary>
		private sealed class ReducedNdsRatesScope : IDisposable
		{
			private readonly RateInfo[] _previousRates;
			private readonly DateTime _previousLoadedDate;
			/// <summary>
			/// Boundary between the 12% and 16% base rates, the same boundary NdsBaseRatesScope
			/// uses.
			/// </summary>
			private static readonly DateTime NdsRateChangeDate = new DateTime(2026, 1, 1);
			private static readonly FieldInfo RatesField = typeof(NdsRatesContext)
					.GetField("_rates", BindingFlags.NonPublic | BindingFlags.Static);
			private static readonly FieldInfo LoadedDateField = typeof(NdsRatesContext)
					.GetField("_loadedDate", BindingFlags.NonPublic | BindingFlags.Static);

			/// <summary>
			/// For 2024-01-15, which is before 2026-01-01, it returns 12% valid from
			/// DateTime.MinValue to 2025-12-31. For a date on or after 2026-01-01 it returns 16%
			/// from 2026-01-01, with EndDate left at DateTime.MinValue.
			/// </summary>
			private static RateInfo CreateBaseRate(DateTime date)
			{
					bool beforeChangeDate = date < NdsRateChangeDate;

					return new RateInfo
					{
							GroupeCode = "%",
							TaxAdvalor = beforeChangeDate ? 12m : 16m,
							ReducedNdsDocCodes = null,
							HasException = 0,
							Comment = "Базовая ставка НДС",
							BeginDate = beforeChangeDate ? DateTime.MinValue : NdsRateChangeDate,
							EndDate = beforeChangeDate ? NdsRateChangeDate.AddDays(-1) : DateTime.MinValue
					};
			}

			public ReducedNdsRatesScope(DateTime date, string tnvedPrefix, decimal rate, string docCode)
			{
					var rates = (List<RateInfo>)RatesField.GetValue(null);
					// ToArray copies the list's entries into an array before the list itself is
					// cleared below.
					_previousRates = rates.ToArray();
					_previousLoadedDate = (DateTime)LoadedDateField.GetValue(null);

					rates.Clear();
					rates.Add(new RateInfo
					{
							GroupeCode = tnvedPrefix,
							TaxAdvalor = rate,
							ReducedNdsDocCodes = docCode,
							HasException = 0
					});
					rates.Add(CreateBaseRate(date));
					// Only the date part is stored as the load date; for example, 2024-01-15 at
					// any time of day becomes 2024-01-15 00:00.
					LoadedDateField.SetValue(null, date.Date);
			}

			public void Dispose()
			{
					var rates = (List<RateInfo>)RatesField.GetValue(null);
					rates.Clear();
					rates.AddRange(_previousRates);
					LoadedDateField.SetValue(null, _previousLoadedDate);
			}
		}

		/// <summary>
		/// Replaces NdsRatesContext's rates with two base rates, 12% up to 2025-12-31 and 16% from
		/// 2026-01-01, through its public Clear and AddRate. Before those calls it snapshots the
		/// rate list, load date and _isTestRatesInjected by reflection. Dispose restores all three
		/// directly through the fields, not through NdsRatesContext's methods.
		/// </summary>
		private sealed class NdsBaseRatesScope : IDisposable
		{
			private readonly RateInfo[] _previousRates;
			private readonly DateTime _previousLoadedDate;
			private readonly bool _previousIsTestRatesInjected;

			private static readonly FieldInfo RatesField = typeof(NdsRatesContext)
					.GetField("_rates", BindingFlags.NonPublic | BindingFlags.Static);
			private static readonly FieldInfo LoadedDateField = typeof(NdsRatesContext)
					.GetField("_loadedDate", BindingFlags.NonPublic | BindingFlags.Static);
			private static readonly FieldInfo IsTestRatesInjectedField = typeof(NdsRatesContext)
					.GetField("_isTestRatesInjected", BindingFlags.NonPublic | BindingFlags.Static);

			public NdsBaseRatesScope()
			{
					var rates = (List<RateInfo>)RatesField.GetValue(null);
					_previousRates = rates.ToArray();
					_previousLoadedDate = (DateTime)LoadedDateField.GetValue(null);
					_previousIsTestRatesInjected = (bool)IsTestRatesInjectedField.GetValue(null);

					NdsRatesContext.Clear();
					NdsRatesContext.AddRate(new RateInfo
					{
							GroupeCode = "%",
							TaxAdvalor = 12m,
							ReducedNdsDocCodes = null,
							HasException = 0,
							BeginDate = DateTime.MinValue,
							EndDate = new DateTime(2025, 12, 31),
							Comment = "Базовая ставка НДС"
					});
					NdsRatesContext.AddRate(new RateInfo
					{
							GroupeCode = "%",
							TaxAdvalor = 16m,
							ReducedNdsDocCodes = null,
							HasException = 0,
							BeginDate = new DateTime(2026, 1, 1),
							EndDate = DateTime.MinValue,
							Comment = "Базовая ставка НДС"
					});
			}

			public void Dispose()
			{
					// The list read here is the one the field holds at dispose time, and its
					// contents are replaced with the snapshot.
					var rates = (List<RateInfo>)RatesField.GetValue(null);
					rates.Clear();
					rates.AddRange(_previousRates);
					LoadedDateField.SetValue(null, _previousLoadedDate);
					IsTestRatesInjectedField.SetValue(null, _previousIsTestRatesInjected);
			}
		}
	}
}
