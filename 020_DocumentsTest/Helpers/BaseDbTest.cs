using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;

namespace UnitTests
{
	/// <summary>
	/// Base of the tests on the declaration model. Before each test the model answers without windows
	/// (UIService test regime). The SQL Server database is opened only for the tests that use it
	/// (DbTests below): from the .udl file DOCUMENTSTEST_UDL names, as the program does, with the user
	/// DOCUMENTSTEST_USER (a user ID); with no database such a test ends Inconclusive.
	/// </summary>
	public partial class BaseDbTest : BaseTest
	{
		/// <summary>
		/// The tests that read or write the database: a class name (all its tests) or Class.Method.
		/// </summary>
		public static readonly HashSet<string> DbTests = new HashSet<string>
		{
			"ReducedNdsRatesContextTests",
			"TSTComboExcise",
			"TSTComboExciseIntegration",
			"TSTComboExciseRegression",
			"G16FromG34SyncTests",
			"G40ExciseRatesTests",
			"TST79",
			"TST84",
			"GTDJournalPerformanceTests",
			"DbCorpusBaselineTests",
			"DbCorpusTableAllocationTests",
			"ExciseCountryDivergenceDiagnosticsTests",
			"ProcedureDefaultsTests.Im40_DutyZZ_IsRestoredByCalcG47Lines",
			"ProcedureDefaultsTests.Im70_AfterFileLoad_OverridesSavedCodes",
			"ProcedureDefaultsTests.Im70_DutyZZ_SurvivesCalcG47Lines",
			"ProcedureDefaultsTests.Im70_ManualDutyCode_ReturnsDutyLine",
			"ProcedureDefaultsTests.Im70_ZZCodes_G47HasOnlySbor",
			"ProcedureDefaultsTests.Im90_93_94_SetG43Only",
			"ProcedureDefaultsTests.LeavingIm70_ViaAssign_ClearsAutoG43",
			"ProcedureDefaultsTests.ProceduresOutsideList_DoNotFillG43",
			"NdsRefactorDiffTests.CurrentNdsLogic_MatchesLegacyOracle_OnRealDocuments_AndScenarioMatrix",
			"NdsRefactorDiffTests.CurrentNdsLogic_MatchesLegacyProductionBaselineFromCommit_OnRealDocuments_AndScenarioMatrix",
			"G40NdsRatesTests.CurrentG40NdsScenarios_MatchLegacyProductionBaselineFromCommit",
			"G40NdsRatesTests.RecalcG47_WhenG7ChangesToVdt_UsesG40Rate",
			"NdsRateInitializationWithoutTnvedTests.CalcG47Lines_WhenTnvedIsEmpty_MatchesLegacyProductionBaseline",
			"TST85_AutoSaveTest.TST85_AutoSaver_ForceRun",
		};

		/// <summary>Rates are logged while calculating (TST100).</summary>
		public static bool IsDebuggingRates { get; set; }

		[TestInitialize]
		public void BaseDbTestInitialize()
		{
			try
			{
				SetTestRegime();
			}
			catch (TypeLoadException)
			{
				// No WPF here (Mono): UIService can't load; tests that reach it fail on their own.
			}
			string name = GetType().Name;
			if (DbTests.Contains(name) || (TestContext != null && DbTests.Contains(name + "." + TestContext.TestName)))
				OpenDatabase();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SetTestRegime()
		{
			UIService.SetTestRegime();
		}

		/// <summary>Opens the shared connection once; Inconclusive when no database is set or it can't be opened.</summary>
		protected static void OpenDatabase()
		{
			if (MSSQLUtils.Connection != null)
				return;
			string udl = Environment.GetEnvironmentVariable("DOCUMENTSTEST_UDL");
			if (string.IsNullOrEmpty(udl) || !File.Exists(udl))
				Assert.Inconclusive("The test needs the SQL Server database: DOCUMENTSTEST_UDL names no .udl file");
			try
			{
				MSSQLUtils.Connect(udl);
			}
			catch (Exception e)
			{
				Assert.Inconclusive("The SQL Server database can't be opened: " + e.Message);
			}
			Guid user;
			if (Guid.TryParse(Environment.GetEnvironmentVariable("DOCUMENTSTEST_USER"), out user))
				AppData.SetUser(user, Environment.UserName);
		}

		/// <summary>
		/// Makes the movement type (box 7 code) exist in the MovementTypes dictionary on the date:
		/// a row with the code valid on that date is added when there is none.
		/// </summary>
		protected static void EnsureMovementTypeExists(DateTime date, string code)
		{
			OpenDatabase();
			MSSQLUtils.ExecuteNonQuery(
				"if not exists (select 1 from [MovementTypes] where [Code] = @code and [BeginDate] <= @date and ([EndDate] is null or [EndDate] >= @date)) " +
				"insert into [MovementTypes] ([Code], [Name], [BeginDate]) values (@code, @code, @date)",
				new Dictionary<string, object> { { "@code", code }, { "@date", date.Date } });
		}
	}
}
