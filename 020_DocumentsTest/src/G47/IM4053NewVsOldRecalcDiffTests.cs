/*
 * Loads test document ИМ4053 twice from one file, runs the old per-good group 47 calculation on
 * one copy and the new orchestrator on the other, and fails with a list of differences if the two
 * results disagree. LoadDocument prepares both copies the same way, so only the calculation path
 * differs. Total goods are skipped on both sides. Goods and lines are paired by position and
 * checked for payment mode, payment code, amount and tax base. Every difference is gathered before
 * the single assertion, so one run reports them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Service.G47Recalc;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G47
{
    /// <summary>
    /// Документ ИМ4053 обсчитывается старым механизмом (<see cref="GTDGoody.CalcG47Lines"/>) и новым
    /// (<see cref="G47RecalcOrchestrator"/>); списки гр. 47 обоих решений должны совпадать построчно.
    /// </summary>
    [TestClass]
    public class Im4053NewVsOldRecalcDiffTests : UnitTests.BaseDbTest
    {
        [TestMethod]
        public void Im4053_NewMatchesOld()
        {
            // The document is found by walking up from the test's base directory, so the test
            // works from any output folder that sits below the tree holding SectorTS.
            var path = ResolveDocumentPath(Path.Combine("4053", "4053.xd3"));
            var mismatches = new List<string>();

            // Two separate loads keep the old and new results from sharing any goods object.
            var oldGtd = LoadDocument(path);
            foreach (var goody in oldGtd.Goodys.Where(g => !g.IsTotalGoody))
            {
                goody.CalcG47Lines(true);
            }

            var newGtd = LoadDocument(path);
            var newGoodys = newGtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
            // Blocking with GetAwaiter().GetResult() rethrows the original exception instead of
            // wrapping it in AggregateException.
            G47RecalcOrchestrator.Instance.RecalcAsync(newGoodys, false).GetAwaiter().GetResult();

            CollectMismatches("4053.xd3", oldGtd, newGtd, mismatches);

            Assert.AreEqual(0, mismatches.Count,
                "ИМ4053: новый механизм расходится со старым:" + Environment.NewLine + string.Join(Environment.NewLine, mismatches));
        }

        private static GTD LoadDocument(string path)
        {
            // Both copies go through the same sequence: AutoCalcG47 is switched on while IsLoaded
            // is false, and then IsLoaded is set back to true, so the old and new runs start from
            // identical flags.
            var gtd = new GTD(null, null);
            gtd.LoadFromFile(path);
            gtd.IsLoaded = false;
            gtd.AutoCalcG47 = true;
            gtd.IsLoaded = true;
            return gtd;
        }

        private static void CollectMismatches(string doc, GTD oldGtd, GTD newGtd, List<string> mismatches)
        {
            var oldGoodys = oldGtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
            var newGoodys = newGtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
            // With a different number of goods, pairing by position means nothing, so one message
            // is recorded and no lines are compared.
            if (oldGoodys.Count != newGoodys.Count)
            {
                mismatches.Add($"{doc}: разное число товаров old={oldGoodys.Count}, new={newGoodys.Count}");
                return;
            }

            for (var goodIndex = 0; goodIndex < oldGoodys.Count; goodIndex++)
            {
                var oldLines = oldGoodys[goodIndex].g47.List;
                var newLines = newGoodys[goodIndex].g47.List;
                var goodyNum = oldGoodys[goodIndex].GoodyNum;
                // When line counts differ, the good's lines are listed in full and its field
                // checks are skipped, but the remaining goods are still compared.
                if (oldLines.Count != newLines.Count)
                {
                    mismatches.Add($"{doc} товар#{goodyNum}: строк old={oldLines.Count}, new={newLines.Count} " +
                                   $"[old: {Describe(oldLines)}] [new: {Describe(newLines)}]");
                    continue;
                }

                for (var lineIndex = 0; lineIndex < oldLines.Count; lineIndex++)
                {
                    if (oldLines[lineIndex].PaymentModeCode != newLines[lineIndex].PaymentModeCode)
                    {
                        mismatches.Add($"{doc} т#{goodyNum} стр{lineIndex}: Mode old='{oldLines[lineIndex].PaymentModeCode}' new='{newLines[lineIndex].PaymentModeCode}'");
                    }

                    if (oldLines[lineIndex].PaymentCode != newLines[lineIndex].PaymentCode)
                    {
                        mismatches.Add($"{doc} т#{goodyNum} стр{lineIndex} ({oldLines[lineIndex].PaymentModeCode}): СП old='{oldLines[lineIndex].PaymentCode}' new='{newLines[lineIndex].PaymentCode}'");
                    }

                    if (oldLines[lineIndex].PaymentAmount != newLines[lineIndex].PaymentAmount)
                    {
                        mismatches.Add($"{doc} т#{goodyNum} стр{lineIndex} ({oldLines[lineIndex].PaymentModeCode}): Сумма old={oldLines[lineIndex].PaymentAmount} new={newLines[lineIndex].PaymentAmount}");
                    }

                    if (oldLines[lineIndex].TaxBase != newLines[lineIndex].TaxBase)
                    {
                        mismatches.Add($"{doc} т#{goodyNum} стр{lineIndex} ({oldLines[lineIndex].PaymentModeCode}): Основа old={oldLines[lineIndex].TaxBase} new={newLines[lineIndex].TaxBase}");
                    }
                }
            }
        }

        /// <summary>
        /// Builds mode/code:amount entries joined by commas, used only in messages about differing
        /// line counts.
        /// </summary>
        private static string Describe(IEnumerable<G47Item> lines) => string.Join(", ", lines.Select(l => $"{l.PaymentModeCode}/{l.PaymentCode}:{l.PaymentAmount}"));

        private static string ResolveDocumentPath(string relativePath)
        {
            // Tries SectorTS/Addons/TestDocuments/relativePath under the base directory and then
            // under each parent up to the root; for example, from bin/Debug it tries bin/Debug
            // first and bin next.
            var baseDirectory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (baseDirectory != null)
            {
                var candidatePath = Path.Combine(baseDirectory.FullName, "SectorTS", "Addons", "TestDocuments", relativePath);
                if (File.Exists(candidatePath))
                {
                    return candidatePath;
                }

                baseDirectory = baseDirectory.Parent;
            }

            // Assert.Fail throws, so the return below is never reached.
            Assert.Fail("Не найден тестовый документ: " + relativePath);
            return string.Empty;
        }
    }
}
