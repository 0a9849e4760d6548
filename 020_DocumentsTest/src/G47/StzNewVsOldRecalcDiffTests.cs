using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrokerDataClasses;
using BrokerDataClasses.Service.G47Recalc;
using BrokerDataClasses.Service.G47Recalc.Strategies;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G47
{
	using static BrokerDataClasses.AppData.Properties;

	/// <summary>
	/// White-box регрессия gr.47 для СТЗ-товаров: старый механизм (GTD.ReCalcG47)
	/// и новый (G47RecalcOrchestrator + StzGoodsG47RecalcStrategy) должны давать
	/// одинаковые графы 47 (и тайминги для сравнения производительности).
	/// 
	/// Методика: для каждого измерения документ загружается заново, а кеши выбора
	/// ставок АД/АДТ/АДК/СП очищаются - иначе второй механизм
	/// на "теплом" кеше выиграл бы по времени несправедливо.
	/// </summary>
	[TestClass]
	[DeploymentItem(@"TestDocuments\TST-100", @"TestDocuments\TST-100")]
	public class StzNewVsOldRecalcDiffTests : BaseDbTest
	{
		/// <summary>
		/// This caps only the text of the failure message. The reported total still counts every
		/// mismatch.
		/// </summary>
		private const int MaxMismatchReport = 120;

		private void Log(string message)
		{
			// TestContext may be null when the class is used outside MSTest, so output also goes
			// to the console.
			TestContext?.WriteLine(message);
			Console.WriteLine(message);
		}

		private static G47RecalcOrchestrator CreateOrchestrator()
		{
			var uiDispatcher = new WpfUiDispatcher();
			var resolver = new ChooseRateLikeConflictResolver();
			var ratesService = RatesCollectionService.Instance;
			return new G47RecalcOrchestrator(
				ratesService,
				resolver,
				uiDispatcher,
				(kind, session) =>
					kind == G47StrategyKind.StzGoods
						? (IG47RecalcStrategy)new StzGoodsG47RecalcStrategy(uiDispatcher, ratesService, session)
						: new StandardG47RecalcStrategy(uiDispatcher),
				null);
		}

		/// <summary>
		/// Сравнение механизмов и таймингов на документах 4.xd3 и 5.xd3.
		/// </summary>
		[TestMethod]
		[TestCategory("Diff")]
		[TestCategory("Perf")]
		[TestCategory("G47")]
		public void StzNewMechanism_MatchesOld_AndCompareTiming()
		{
			RunAbComparison(new[] { "4.xd3", "5.xd3" });
		}

		/// <summary>
		/// Полный корпус 1.xd3-10.xd3: долгий (старый механизм перепарсит документ в каждом
		/// измерении), поэтому отдельный тест, запускается при STS_STZ_FULL_CORPUS=1.
		/// </summary>
		[TestMethod]
		[TestCategory("Diff")]
		[TestCategory("G47")]
		[TestCategory("FullCorpus")]
		public void StzNewMechanism_MatchesOld_FullCorpus()
		{
			if (Environment.GetEnvironmentVariable("STS_STZ_FULL_CORPUS") != "1")
			{
				// Assert.Inconclusive throws, which ends the test without running the corpus.
				Assert.Inconclusive("Долгий прогон: установите STS_STZ_FULL_CORPUS=1.");
			}

			RunAbComparison(Enumerable.Range(1, 10).Select(i => $"{i}.xd3").ToArray());
		}

		/// <summary>
		/// После смены даты гр.А (при AutoCalcG47 = false) новый механизм должен давать
		/// те же строки гр.47, что и явный вызов ReCalcG47.
		/// </summary>
		[TestMethod]
		[TestCategory("Diff")]
		[TestCategory("G47")]
		public void StzGoods_AfterGaDateChange_NewMatchesOld()
		{
			UIService.SetTestRegime();

			// These are process-wide statics. They are saved here and restored in finally, so a
			// failed assertion does not leak the settings into other tests.
			bool oldMass = DTProperty.EnableMassAntidumpingSelection;
			bool oldG40 = G47.IsCalcFromG40;
			try
			{
				DTProperty.EnableMassAntidumpingSelection = false;
				G47.IsCalcFromG40 = true;

				string path = ResolveDocumentPath(Path.Combine("TST-100", "4.xd3"));
				List<string> mismatches = new List<string>();

				// Both sides start from empty rate-selection caches. Otherwise a rate picked for
				// the old run could be reused by the new one.
				ClearRateSelectionCaches();
				GTD oldGtd = LoadDocument(path);
				// This shifts the date by one day, for example 2023-05-10 to 2023-05-11. The new
				// document gets the same date because the old date is read only from the first
				// load.
				DateTime newDate = oldGtd.DateCalculate.AddDays(1);

				// Старый механизм: обе стороны пересчитываются после одинаковой очистки кешей.
				SetGaDateSuppressed(oldGtd, newDate);
				oldGtd.ReCalcG47();

				ClearRateSelectionCaches();
				RatesCollectionService.Instance.InvalidateCache();
				GTD newGtd = LoadDocument(path);
				SetGaDateSuppressed(newGtd, newDate);

				List<GTDGoody> nonTotalNew = newGtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
				G47RecalcOrchestrator orchestrator = CreateOrchestrator();
				// This waits synchronously because the test method is void. The result is awaited
				// before the lines are compared.
				orchestrator.RecalcAsync(nonTotalNew, forceRecalc: false).GetAwaiter().GetResult();

				CollectMismatches(
					$"4.xd3@{newDate:yyyy-MM-dd}",
					oldGtd,
					newGtd,
					mismatches);

				Assert.AreEqual(
					0,
					mismatches.Count,
					"После смены даты гр.А СТЗ-стратегия расходится со старым механизмом:" + Environment.NewLine
					+ string.Join(Environment.NewLine, mismatches.Take(MaxMismatchReport)));
			}
			finally
			{
				DTProperty.EnableMassAntidumpingSelection = oldMass;
				G47.IsCalcFromG40 = oldG40;
			}
		}

		private static void SetGaDateSuppressed(GTD gtd, DateTime date)
		{
			// AutoCalcG47 is switched off before the date is set, so the date change does not
			// start a recalculation by itself. Each side then recalculates explicitly, either
			// through ReCalcG47 or through the orchestrator.
			gtd.AutoCalcG47 = false;
			if (gtd.gA != null)
			{
				gtd.gA.Date = date;
			}
		}

		private void RunAbComparison(string[] fileNames)
		{
			UIService.SetTestRegime();

			// Same save and restore of the global flags as in the date-change test. Both
			// comparisons run with mass antidumping selection off and calculation from gr.40 on.
			bool oldMass = DTProperty.EnableMassAntidumpingSelection;
			bool oldG40 = G47.IsCalcFromG40;
			try
			{
				DTProperty.EnableMassAntidumpingSelection = false;
				G47.IsCalcFromG40 = true;

				string[] paths = fileNames
					.Select(f => ResolveDocumentPath(Path.Combine("TST-100", f)))
					.ToArray();

				List<string> mismatches = new List<string>();
				List<string> timings = new List<string>();

				foreach (string path in paths)
				{
					string docName = Path.GetFileName(path);

					// Старый механизм: кеши сброшены, документ загружен заново.
					ClearRateSelectionCaches();
					GTD oldGtd = LoadDocument(path);
					Stopwatch oldWatch = Stopwatch.StartNew();
					oldGtd.ReCalcG47();
					oldWatch.Stop();

					// Новый механизм: свежий документ, тот же процесс, кеши снова сброшены.
					ClearRateSelectionCaches();
					// Only the new mechanism is handed RatesCollectionService, so its rate cache
					// is also dropped before the cold measurement.
					RatesCollectionService.Instance.InvalidateCache();
					GTD newGtd = LoadDocument(path);

					// Total goods are excluded here and in CollectMismatches. The old and new
					// lists must be filtered the same way for the index pairing to line up.
					List<GTDGoody> nonTotal = newGtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
					G47RecalcOrchestrator orchestrator = CreateOrchestrator();

					Stopwatch newWatch = Stopwatch.StartNew();
					orchestrator.RecalcAsync(nonTotal, forceRecalc: false).GetAwaiter().GetResult();
					newWatch.Stop();

					// Второй прогон нового механизма на прогретом кеше - оценка тёплого старта.
					Stopwatch warmWatch = Stopwatch.StartNew();
					// This second run reuses the same orchestrator and goods after the cold run.
					// The lines compared below are the ones this warm run leaves behind, not the
					// cold run's.
					orchestrator.RecalcAsync(nonTotal, forceRecalc: false).GetAwaiter().GetResult();
					warmWatch.Stop();

					timings.Add(
						$"{docName,-12} товаров={nonTotal.Count,4}  old={oldWatch.ElapsedMilliseconds,6} мс  " +
						$"new-cold={newWatch.ElapsedMilliseconds,6} мс  new-warm={warmWatch.ElapsedMilliseconds,6} мс");

					CollectMismatches(docName, oldGtd, newGtd, mismatches);
				}

				Log("=== ТАЙМИНГИ (СТЗ) ===");
				foreach (string line in timings)
				{
					Log(line);
				}

				Log($"Итого расхождений в строках гр.47: {mismatches.Count}.");
				if (mismatches.Count > 0)
				{
					string report = string.Join(Environment.NewLine, mismatches.Take(MaxMismatchReport));
					Assert.Fail(
						$"СТЗ-стратегия расходится со старым механизмом: {mismatches.Count} расхождений " +
						$"(первые {Math.Min(mismatches.Count, MaxMismatchReport)}).{Environment.NewLine}{report}");
				}
			}
			finally
			{
				DTProperty.EnableMassAntidumpingSelection = oldMass;
				G47.IsCalcFromG40 = oldG40;
			}
		}

		/// <summary>
		/// Сброс кешей выбора ставок АД/АДТ/АДК/СП и списка автоставок перед каждым измерением.
		/// </summary>
		private static void ClearRateSelectionCaches()
		{
			Rates.ClearMassAntiDumpCache();
			GTDGoody.ClearStzAntidumpingCache();
			Rates.list_autorate.Clear();
		}

		/// <summary>Сравнение строк гр.47 двух пересчётов одного документа.</summary>
		private static void CollectMismatches(string document, GTD oldGtd, GTD newGtd, List<string> mismatches)
		{
			List<GTDGoody> oldGoodys = oldGtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
			List<GTDGoody> newGoodys = newGtd.Goodys.Where(g => !g.IsTotalGoody).ToList();

			// Goods are paired by position. When the counts differ, the per-item comparison would
			// pair the wrong goods, so only the count mismatch is reported.
			if (oldGoodys.Count != newGoodys.Count)
			{
				mismatches.Add($"{document}: разное число товаров old={oldGoodys.Count}, new={newGoodys.Count}");
				return;
			}

			for (int i = 0; i < oldGoodys.Count; i++)
			{
				BindingList<G47Item> oldLines = oldGoodys[i].g47.List;
				BindingList<G47Item> newLines = newGoodys[i].g47.List;
				int num = oldGoodys[i].GoodyNum;

				// Lines are also paired by position, so a different line count makes a
				// line-by-line diff meaningless. Both lists are printed in full instead.
				if (oldLines.Count != newLines.Count)
				{
					mismatches.Add(
						$"{document} товар#{num}: строк old={oldLines.Count}, new={newLines.Count} " +
						$"[old: {Describe(oldLines)}] [new: {Describe(newLines)}]");
					continue;
				}

				for (int lineIndex = 0; lineIndex < oldLines.Count; lineIndex++)
				{
					G47Item ol = oldLines[lineIndex];
					G47Item nl = newLines[lineIndex];

					if (ol.PaymentType != nl.PaymentType)
					{
						mismatches.Add($"{document} товар#{num} стр{lineIndex}: PaymentType old={ol.PaymentType}, new={nl.PaymentType}");
					}

					// Ordinal comparison treats two null codes as equal and compares case exactly.
					if (!string.Equals(ol.PaymentModeCode, nl.PaymentModeCode, StringComparison.Ordinal))
					{
						mismatches.Add($"{document} товар#{num} стр{lineIndex}: Mode old='{ol.PaymentModeCode}', new='{nl.PaymentModeCode}'");
					}

					if (!string.Equals(ol.PaymentCode, nl.PaymentCode, StringComparison.Ordinal))
					{
						mismatches.Add(
							$"{document} товар#{num} стр{lineIndex} ({ol.PaymentModeCode}): СП old='{ol.PaymentCode}', new='{nl.PaymentCode}'");
					}

					if (ol.LineNumber != nl.LineNumber)
					{
						mismatches.Add($"{document} товар#{num} стр{lineIndex} ({ol.PaymentModeCode}): LineNumber old={ol.LineNumber}, new={nl.LineNumber}");
					}

					// Amounts must match exactly, since any difference with no tolerance counts as
					// a mismatch. The delta is printed to show its size.
					if (ol.PaymentAmount != nl.PaymentAmount)
					{
						mismatches.Add(
							$"{document} товар#{num} стр{lineIndex} ({ol.PaymentModeCode}/г40:{ol.LineNumber}): " +
							$"Сумма old={ol.PaymentAmount}, new={nl.PaymentAmount}, дельта={ol.PaymentAmount - nl.PaymentAmount}");
					}

					if (ol.TaxBase != nl.TaxBase)
					{
						mismatches.Add($"{document} товар#{num} стр{lineIndex} ({ol.PaymentModeCode}/г40:{ol.LineNumber}): Основа old={ol.TaxBase}, new={nl.TaxBase}");
					}
				}
			}
		}

		private static string Describe(IEnumerable<G47Item> lines)
			=> string.Join(", ", lines.Select(l => $"{l.PaymentModeCode}:{l.PaymentAmount}"));

		/// <summary>Загружает документ из файла и включает автопересчёт гр.47.</summary>
		private static GTD LoadDocument(string path)
		{
			GTD gtd = new GTD(null, null);
			gtd.LoadFromFile(path);
			// AutoCalcG47 is assigned while IsLoaded is false and IsLoaded is set back to true
			// afterwards, so the document is returned loaded with auto-recalculation on.
			gtd.IsLoaded = false;
			gtd.AutoCalcG47 = true;
			gtd.IsLoaded = true;
			return gtd;
		}

		/// <summary>
		/// Ищет тестовый документ в каталоге документов, затем в TestDocuments вверх по дереву каталогов.
		/// </summary>
		private static string ResolveDocumentPath(string relativePath)
		{
			string direct = Path.Combine(BaseTest.fDocPath, relativePath);
			if (File.Exists(direct))
			{
				return direct;
			}

			// The walk goes up from the base directory until the root, where Parent is null. It
			// checks MeltaLin/Addons/TestDocuments at each level.
			for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "MeltaLin", "Addons", "TestDocuments", relativePath);
				if (File.Exists(candidate))
				{
					return candidate;
				}
			}

			// Assert.Fail throws, so the return below is never reached. It exists only to satisfy
			// the compiler.
			Assert.Fail("Не найден тестовый документ: " + relativePath);
			return string.Empty;
		}

		/// <summary>
		/// Детерминированная заглушка выбора ставки для A/B-сравнения: для каждого спорного
		/// ключа берётся первый кандидат в стабильном порядке (`TRStr`, `Comment`).
		/// </summary>
		private sealed class ChooseRateLikeConflictResolver : IRateConflictResolver
		{
			public Task<RateResolution> ResolveAsync(IReadOnlyList<RateConflict> conflicts)
			{
				// ToDictionary throws if two conflicts share a key, and First throws on a conflict
				// with no candidates. Sorting by TRStr and then Comment gives both runs the same
				// choice whatever order the candidates arrive in.
				Dictionary<RateKey, RateInfo> resolved = conflicts.ToDictionary(c => c.Key, c => c.Candidates
					.OrderBy(r => r.TRStr)
					.ThenBy(r => r.Comment)
					.First());
				return Task.FromResult(new RateResolution(resolved, goodyOverrides: null, alwaysUseFirst: false));
			}
		}
	}
}
