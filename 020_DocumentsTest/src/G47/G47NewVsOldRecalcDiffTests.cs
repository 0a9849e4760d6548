/*
 * Runs the old per-goods G47 calculation and the orchestrator-based recalculation on the same
 * reference documents, then compares the resulting G47 lines field by field and logs a timing
 * table. Each document is loaded three separate times: once for the old in-place calculation, once
 * for two timed orchestrator runs (reported as cold and warm), and once more for the orchestrator
 * copy that is compared. Mismatch texts from all documents go into one list, and the test fails at
 * the end only if that list is non-empty. Document paths are resolved first from settings, then by
 * searching parent directories.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Service.G47Recalc;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G47
{
    /// <summary>
    /// Сравнение старого и нового механизма расчёта гр.47 на эталонных документах.
    /// Старый механизм (CalcG47Lines) прогоняется по товарам первого экземпляра
    /// документа, новый механизм (G47RecalcOrchestrator) — синхронным ожиданием RecalcAsync
    /// по товарам отдельно загруженных экземпляров.
    /// </summary>
    [TestClass]
    [DeploymentItem(@"TestDocuments\G47", @"TestDocuments\G47")]
    public class G47NewVsOldRecalcDiffTests : BaseDbTest
    {
        /// <summary>
        /// Limits only how many mismatch texts go into the failure message; the reported total is
        /// still the full count.
        /// </summary>
        private const int MaxMismatchReport = 200;

        private void Log(string message)
        {
            // TestContext may be null, so output is also always written to the console.
            TestContext?.WriteLine(message);
            Console.WriteLine(message);
        }

        [TestMethod]
        [TestCategory("Diff")]
        [TestCategory("Perf")]
        [TestCategory("G47")]
        public void NewMechanism_MatchesOld_AndCompareTiming()
        {
            // A missing reference file fails the test here, through Assert.Fail in
            // ResolveDocumentPath, before any calculation runs.
            List<string> documentPaths = ResolveDocumentPaths();
            DateTime calcDate = new DateTime(2025, 12, 31);
            List<string> mismatches = new List<string>();
            List<TimingRow> timings = new List<TimingRow>();

            Log("G47 A/B: НОВЫЙ (G47RecalcOrchestrator) vs СТАРЫЙ (CalcG47Lines).");
            Log($"Документов: {documentPaths.Count}. Дата расчёта: {calcDate:yyyy-MM-dd}.");

            foreach (string path in documentPaths)
            {
                string name = Path.GetFileName(path);

                // === Документ 1: старый механизм ===
                GTD oldDoc = LoadDocument(path, calcDate);
                // Total goods are filtered out on every side, so goods at the same index line up
                // in CollectG47Mismatches.
                List<GTDGoody> oldGoods = oldDoc.Goodys.Where(g => !g.IsTotalGoody).ToList();
                Stopwatch oldSw = Stopwatch.StartNew();
                // AutoCalcGB is turned off for the old loop and restored in the finally block,
                // even when CalcG47Lines throws.
                bool savedAutoGb = oldDoc.AutoCalcGB;
                oldDoc.AutoCalcGB = false;
                try
                {
                    foreach (GTDGoody goody in oldGoods)
                    {
                        // Кэш ставок с прошлого товара подставил бы чужую ставку в текущий.
                        Rates.list_autorate.Clear();
                        goody.CalcG47Lines(isRecalc: true);
                    }
                }
                finally
                {
                    oldDoc.AutoCalcGB = savedAutoGb;
                }
                oldSw.Stop();

                // === Документ 2: новый механизм ===
                List<GTDGoody> newGoods = LoadDocument(path, calcDate).Goodys
                    .Where(g => !g.IsTotalGoody).ToList();

                // The same instance serves every document; the first call on a document's goods is
                // timed as cold, and an identical second call on the same goods is timed as warm.
                G47RecalcOrchestrator orchestrator = G47RecalcOrchestrator.Instance;
                Stopwatch coldSw = Stopwatch.StartNew();
                orchestrator.RecalcAsync(newGoods, isRecalc: true).GetAwaiter().GetResult();
                coldSw.Stop();

                Stopwatch warmSw = Stopwatch.StartNew();
                orchestrator.RecalcAsync(newGoods, isRecalc: true).GetAwaiter().GetResult();
                warmSw.Stop();

                // The goods count comes from the old side; the counts of the two sides are checked
                // later in CollectG47Mismatches.
                timings.Add(new TimingRow
                {
                    Document = name,
                    Goods = oldGoods.Count,
                    OldMs = oldSw.ElapsedMilliseconds,
                    NewColdMs = coldSw.ElapsedMilliseconds,
                    NewWarmMs = warmSw.ElapsedMilliseconds,
                });

                // === Сравнение ===
                List<GTDGoody> newAfter = LoadDocument(path, calcDate).Goodys.Where(g => !g.IsTotalGoody).ToList();
                // Comparison uses a third, freshly loaded copy recalculated with isRecalc: true,
                // so the two timed runs never feed the compared lines. The old side is oldGoods,
                // which were recalculated in place above.
                orchestrator.RecalcAsync(newAfter, isRecalc: true).GetAwaiter().GetResult();

                // The old goods were changed in place by CalcG47Lines, so their g47 lists hold the
                // old mechanism's result.
                CollectG47Mismatches(name, oldGoods, newAfter, mismatches);
            }

            LogTimingTable(timings);

            Log($"Итого расхождений в строках гр.47: {mismatches.Count}.");
            // The test passes only when no line differs in any document.
            if (mismatches.Count > 0)
            {
                string details = string.Join(Environment.NewLine, mismatches.Take(MaxMismatchReport));
                Assert.Fail($"Новый механизм расходится со старым: {mismatches.Count} расхождений " +
                            $"(показаны первые {Math.Min(mismatches.Count, MaxMismatchReport)}).{Environment.NewLine}{details}");
            }
        }

        private void LogTimingTable(List<TimingRow> rows)
        {
            Log("");
            Log("=== ТАЙМИНГИ (мс) ===");
            Log(string.Format("{0,-28} {1,7} {2,8} {3,12} {4,12} {5,9}",
                "Документ", "Товаров", "Старый", "Новый(cold)", "Новый(warm)", "warm/old"));
            foreach (TimingRow row in rows)
            {
                // The ratio is "n/a" when the old run measured 0 ms, which avoids division by
                // zero; e.g. NewWarmMs 45 and OldMs 90 give "0.50".
                string ratio = row.OldMs > 0 ? ((double)row.NewWarmMs / row.OldMs).ToString("0.00") : "n/a";
                Log(string.Format("{0,-28} {1,7} {2,8} {3,12} {4,12} {5,9}",
                    row.Document, row.Goods, row.OldMs, row.NewColdMs, row.NewWarmMs, ratio));
            }
            // Totals are plain sums over all rows, so the total ratio weights larger documents
            // more.
            long oldTotal = rows.Sum(r => r.OldMs);
            long coldTotal = rows.Sum(r => r.NewColdMs);
            long warmTotal = rows.Sum(r => r.NewWarmMs);
            string totalRatio = oldTotal > 0 ? ((double)warmTotal / oldTotal).ToString("0.00") : "n/a";
            Log(string.Format("{0,-28} {1,7} {2,8} {3,12} {4,12} {5,9}",
                "ИТОГО", rows.Sum(r => r.Goods), oldTotal, coldTotal, warmTotal, totalRatio));
            Log("warm/old < 1.00 — новый механизм быстрее старого на прогретом кэше ставок.");
            Log("");
        }

        private static void CollectG47Mismatches(
            string document,
            IReadOnlyList<GTDGoody> oldGoods,
            IReadOnlyList<GTDGoody> newGoods,
            List<string> mismatches)
        {
            // If the goods counts differ, one entry is recorded and no goods are compared, because
            // indices would no longer correspond.
            if (oldGoods.Count != newGoods.Count)
            {
                mismatches.Add($"{document}: разное число товаров old={oldGoods.Count}, new={newGoods.Count}");
                return;
            }
            for (int i = 0; i < oldGoods.Count; i++)
            {
                // A null g47 is treated as an empty list, so two goods that both lack lines count
                // as equal.
                IList<G47Item> oldLines = oldGoods[i].g47?.List ?? new List<G47Item>();
                IList<G47Item> newLines = newGoods[i].g47?.List ?? new List<G47Item>();
                int goodyNum = oldGoods[i].GoodyNum;
                // If the line counts differ, both sides' lines are described and field checks for
                // this goods are skipped.
                if (oldLines.Count != newLines.Count)
                {
                    mismatches.Add($"{document} товар#{goodyNum}: разное число строк гр.47 old={oldLines.Count}, new={newLines.Count} " +
                                   $"[old: {DescribeLines(oldLines)}] [new: {DescribeLines(newLines)}]");
                    continue;
                }
                // Lines are matched by position, so identical lines in a different order are
                // reported as mismatches.
                for (int j = 0; j < oldLines.Count; j++)
                {
                    G47Item a = oldLines[j];
                    G47Item b = newLines[j];
                    if (a.PaymentType != b.PaymentType)
                        mismatches.Add($"{document} товар#{goodyNum} строка{j}: PaymentType old={a.PaymentType}, new={b.PaymentType}");
                    // The comparison is ordinal and case-sensitive; a null code and an empty code
                    // count as different.
                    if (!string.Equals(a.PaymentModeCode, b.PaymentModeCode, StringComparison.Ordinal))
                        mismatches.Add($"{document} товар#{goodyNum} строка{j}: PaymentModeCode old='{a.PaymentModeCode}', new='{b.PaymentModeCode}'");
                    if (!string.Equals(a.PaymentCode, b.PaymentCode, StringComparison.Ordinal))
                        mismatches.Add($"{document} товар#{goodyNum} строка{j}: PaymentCode(СП) old='{a.PaymentCode}', new='{b.PaymentCode}'");
                    // Amounts must be exactly equal with no tolerance; the reported delta is old
                    // minus new.
                    if (a.PaymentAmount != b.PaymentAmount)
                        mismatches.Add($"{document} товар#{goodyNum} строка{j} ({a.PaymentModeCode}): " +
                                       $"Сумма old={a.PaymentAmount}, new={b.PaymentAmount}, дельта={a.PaymentAmount - b.PaymentAmount}");
                    if (a.TaxBase != b.TaxBase)
                        mismatches.Add($"{document} товар#{goodyNum} строка{j} ({a.PaymentModeCode}): " +
                                       $"Основа old={a.TaxBase}, new={b.TaxBase}");
                }
            }
        }

        private static string DescribeLines(IEnumerable<G47Item> lines)
        {
            // Each line is rendered as code:amount, e.g. two lines give "A:10, B:2"; an empty list
            // gives an empty string.
            return string.Join(", ", lines.Select(l => $"{l.PaymentModeCode}:{l.PaymentAmount}"));
        }

        private static GTD LoadDocument(string path, DateTime calcDate)
        {
            GTD document = new GTD(null, null);
            document.LoadFromFile(path);
            // The date fields and AutoCalcG47 are assigned while IsLoaded is false; the returned
            // document always has IsLoaded set back to true.
            document.IsLoaded = false;
            document.DateCalculate = calcDate.Date;
            // When gA is null, only DateCalculate carries the calculation date.
            if (document.gA != null)
            {
                document.gA.Date = calcDate.Date;
            }
            document.AutoCalcG47 = true;
            // Гр.47 из файла НЕ сбрасывается: старый механизм должен видеть уже
            // сохранённые строки.
            document.IsLoaded = true;
            return document;
        }

        private static List<string> ResolveDocumentPaths()
        {
            // Both relative paths point into the G47 subfolder and are resolved one by one, in
            // order.
            string[] candidates = new[]
            {
                Path.Combine("G47", "S148700000001.xd3"),
                Path.Combine("G47", "S148700000022.xd3"),
            };
            return candidates.Select(ResolveDocumentPath).ToList();
        }

        private static string ResolveDocumentPath(string relativePath)
        {
            // The path from settings is tried first. Otherwise each parent of the base directory
            // is searched for MeltaLin\Addons\TestDocuments.
            string fromSettings = Path.Combine(fDocPath, relativePath);
            if (File.Exists(fromSettings))
            {
                return fromSettings;
            }

            // The walk stops at the filesystem root, where Parent returns null.
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null)
            {
                string candidate = Path.Combine(dir.FullName, "MeltaLin", "Addons", "TestDocuments", relativePath);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
                dir = dir.Parent;
            }

            // Assert.Fail throws, so the empty-string return after it is not reached.
            Assert.Fail("Не найден тестовый документ: " + relativePath);
            return string.Empty;
        }

        /// <summary>
        /// Holds one document's measurements; the public fields are filled by the object
        /// initializer in the test method.
        /// </summary>
        private sealed class TimingRow
        {
            public string Document;
            public int Goods;
            public long OldMs;
            public long NewColdMs;
            public long NewWarmMs;
        }
    }
}
