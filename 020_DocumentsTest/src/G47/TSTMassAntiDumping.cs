using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System.Diagnostics;
using System.IO;
using UnitTests;

namespace DocumentsTest.G47
{
	/// <summary>
	/// Верификация антидемпинга: сравнивает старый и новый (массовый) алгоритм выбора
	/// антидемпинговых ставок на тестовых ГТД.
	/// </summary>
	[TestClass]
	[DeploymentItem(@"TestDocuments\TST-100", @"TestDocuments\TST-100")]
	public class TSTMassAntiDumping : BaseDbTest
	{
		/// <summary>
		/// Runs the same documents through the mass and per-goods anti-dumping rate selection and
		/// requires identical G47 results.
		/// </summary>
		[TestMethod]
		public void MassSelectionMatchesLegacy()
		{
			BrokerDataClasses.UIService.SetTestRegime();
			// The flag is global, so the previous value is saved and restored in finally to keep
			// it from leaking into other tests.
			var originalFlag = BrokerDataClasses.AppData.Properties.DTProperty.EnableMassAntidumpingSelection;
			try
			{
				var docPath = BaseTest.fDocPath;
				var files = new[]
				{
					Path.Combine(docPath, "TST-100", "4.xd3"),
					Path.Combine(docPath, "TST-100", "5.xd3"),
				};

				int num = 1;
				foreach (var f in files)
				{
					Assert.IsTrue(File.Exists(f), "File not found: " + f);

					// Сбрасываем inter-ГТД кэш антидемпингов и кэш правил списка AntiDumpS,
					// чтобы иметь одинаковое начальное состояние для обеих веток.
					BrokerDataClasses.Rates.ClearMassAntiDumpCache();
					// Both caches and the autorate list are cleared before each branch; otherwise
					// the second branch could reuse rates chosen by the first and the comparison
					// would not test selection at all.
					BrokerDataClasses.GTDGoody.ClearStzAntidumpingCache();
					BrokerDataClasses.Rates.list_autorate.Clear();

					// --- Массовый выбор (новый путь) ---
					var withMass = new GTD(null, null);
					withMass.LoadFromFile(f);
					// The flag is set after loading and before recalculation, so only ReCalcG47 is
					// affected by it.
					AppData.Properties.DTProperty.EnableMassAntidumpingSelection = true;
					var sw = Stopwatch.StartNew();
					Trace.WriteLine($"[{num}] recalcing with mass selection (new)...");
					withMass.ReCalcG47();
					sw.Stop();
					Trace.WriteLine($"\tnew algo time: {sw.ElapsedMilliseconds} ms");

					// --- Старый путь (per-goods) на том же документе ---
					BrokerDataClasses.Rates.ClearMassAntiDumpCache();
					BrokerDataClasses.GTDGoody.ClearStzAntidumpingCache();
					BrokerDataClasses.Rates.list_autorate.Clear();

					// A fresh load, because withMass has already been recalculated in place.
					var legacy = new GTD(null, null);
					legacy.LoadFromFile(f);
					AppData.Properties.DTProperty.EnableMassAntidumpingSelection = false;
					sw.Restart();
					Trace.WriteLine($"[{num}] recalcing without mass selection (old)...");
					legacy.ReCalcG47();
					sw.Stop();
					Trace.WriteLine($"\told algo time: {sw.ElapsedMilliseconds} ms");

					// --- Сравнение результатов G47 ---
					GTDComparer.Compare47GTDFluent(withMass, legacy);

					num++;
				}
			}
			finally
			{
				AppData.Properties.DTProperty.EnableMassAntidumpingSelection = originalFlag;
			}
		}
	}
}
