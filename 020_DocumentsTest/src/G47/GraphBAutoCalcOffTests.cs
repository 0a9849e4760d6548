/*
 * Checks that the G47 orchestrator's recalculation refreshes SumDT on graph B rows when automatic
 * graph B calculation is switched off, and that the result matches DoCalcGB. Both runs start from
 * the same loaded document with every SumDT overwritten by a sentinel. Each run is recorded as a
 * map from row to SumDT. Rows where the two maps differ are reported by payment mode code. The
 * test is inconclusive when the document has no graph B rows, or when DoCalcGB leaves every row at
 * the sentinel. ResolveDocumentPath searches upward from the base directory for the test document.
 */
using System;
using System.IO;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Service.G47Recalc;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G47
{
    [TestClass]
    public class GraphBAutoCalcOffTests : BaseDbTest
    {
        /// <summary>
        /// При выключенном <c>AutoCalcGB</c> новый пересчёт должен обновить
        /// <c>SumDT</c> строк гр.B так же, как <c>DoCalcGB()</c>.
        /// </summary>
        [TestMethod]
        public void GraphB_SumDt_UpdatedByNewRecalc_WhenAutoCalcGbOff()
        {
            var calcDate = new DateTime(2025, 12, 31);
            string path = ResolveDocumentPath(Path.Combine("G47", "S148700000001.xd3"));
            var gtd = new GTD(null, null);
            gtd.LoadFromFile(path);

            gtd.IsLoaded = false;
            gtd.DateCalculate = calcDate.Date;
            if (gtd.gA != null) gtd.gA.Date = calcDate.Date;
            gtd.AutoCalcG47 = true;
            gtd.IsLoaded = true;

            // AutoCalcGB is switched off after the loading bracket, so the orchestrator run below
            // happens with graph B auto-calculation disabled.
            gtd.AutoCalcGB = false;
            if (gtd.gB?.List == null || gtd.gB.List.Count == 0)
            {
                Assert.Inconclusive("В документе нет строк гр.B — сценарий не построить.");
            }

            // Total rows are excluded from the goods passed to the recalculation.
            var goodys = gtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
            // Resetting every row to this marker before each run makes a row that a run did not
            // write visible, because it still holds the marker afterwards.
            const decimal sentinel = -98765m;

            // Снимок нового пересчёта при выключенном AutoCalcGB
            foreach (var item in gtd.gB.List) item.SumDT = sentinel;
            // skipSlowOperations is false here, so the recalculation runs in full.
            G47RecalcOrchestrator.Instance.RecalcAsync(goodys, skipSlowOperations: false)
                .GetAwaiter().GetResult();
            // The snapshot is keyed by the row objects themselves, so the two runs can be compared
            // row by row.
            var afterNew = gtd.gB.List.ToDictionary(i => i, i => i.SumDT);

            // Снимок DoCalcGB()
            foreach (var item in gtd.gB.List) item.SumDT = sentinel;
            gtd.DoCalcGB(isUser: false, isBulkCalc: true);
            var afterRef = gtd.gB.List.ToDictionary(i => i, i => i.SumDT);

            // If DoCalcGB wrote no row, the equality below would compare marker with marker and
            // pass without proving anything.
            if (afterRef.Values.All(v => v == sentinel))
            {
                Assert.Inconclusive(
                    "Нет строк гр.B, чьи коды входят в сумму платежей — сценарий не построить.");
            }

            // Each mismatch is rendered as payment mode code with both values, and the whole list
            // goes into the failure message.
            var diffs = gtd.gB.List
                .Where(i => afterNew[i] != afterRef[i])
                .Select(i => $"{i.PaymentModeCode}: new={afterNew[i]} ref={afterRef[i]}")
                .ToList();

            Assert.AreEqual(0, diffs.Count,
                "Новый пересчёт при выключенном авторасчёте гр.B не обновил SumDT как " +
                $"DoCalcGB():{Environment.NewLine}{string.Join(Environment.NewLine, diffs)}");
        }

        private static string ResolveDocumentPath(string relativePath)
        {
            // Same upward search as in the duty test: each parent directory is checked for
            // SectorTS/Addons/TestDocuments/relativePath until the root is passed.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null)
            {
                var candidate = Path.Combine(
                    dir.FullName, "SectorTS", "Addons", "TestDocuments", relativePath);
                if (File.Exists(candidate)) return candidate;
                dir = dir.Parent;
            }

            Assert.Fail("Не найден тестовый документ: " + relativePath);
            return string.Empty;
        }
    }
}
