/*
 * Checks that the new group 47 recalculation for the goods of a КТС matches the old per-good
 * calculation. LoadKts builds the КТС twice from the deployed TST-85 document. One copy goes
 * through CalcG47Lines, and the other goes through RecalcG47NewAsync inside a single orchestrator
 * recalculation session. A version snapshot taken before the new run flags goods that the new path
 * left untouched. CollectMismatches then compares every line field, the group 47 total and the
 * group 36 preference codes, and the differences are reported in one assertion.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Broker.Services;
using BrokerDataClasses;
using BrokerDataClasses.KTS;
using BrokerDataClasses.Service.G47Recalc;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G47
{
    /// <summary>
    /// Сравнение старого и нового пересчёта гр. 47 для КТС. КТС не входит в <see cref="Im4053NewVsOldRecalcDiffTests"/>,
    /// поэтому проверяется отдельно: товары КТС обсчитываются старым механизмом, затем новым в сессии пересчёта,
    /// и строки гр. 47 обоих решений сравниваются по всем полям.
    /// </summary>
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-85", @"TestDocuments\TST-85")]
    public class KtsNewVsOldRecalcDiffTests : BaseDbTest
    {
        [TestMethod]
        [TestCategory("Diff")]
        [TestCategory("G47")]
        public void Kts_NewMatchesOld()
        {
            // DeploymentItem copies the TST-85 folder into TestDocuments\TST-85 of the deployment
            // directory.
            var path = Path.Combine(fDocPath, "TST-85", "HasKTS.xd3");
            AssertHelper.IsFileExist(path);
            var mismatches = new List<string>();

            var old = LoadKts(path).Goodys.Where(g => !g.IsTotalGoody).ToList();
            foreach (var g in old)
            {
                // The static autorate list is emptied before each good, so the old calculation of
                // one good does not start with entries added while the previous good was
                // calculated.
                Rates.list_autorate.Clear();
                g.CalcG47Lines(true);
            }
            // Guards against a pass with nothing compared: if the old path built no lines, empty
            // new lists would also compare equal.
            Assert.IsTrue(old.Sum(g => g.g47.List.Count) > 0, "старый механизм не построил ни одной строки гр.47 КТС");

            var neu = LoadKts(path).Goodys.Where(g => !g.IsTotalGoody).ToList();
            // Snapshots G47LinesVersion.Written for each new good before recalculation. The method
            // group acts as the value selector, so the keys are the good objects themselves.
            var neuocherednost = neu.ToDictionary(g => g, G47LinesVersion.Written);
            // All goods are recalculated inside one session, and the object returned by
            // BeginRecalcSession is disposed at the end of the using block, before any result is
            // read.
            using (G47RecalcOrchestrator.Instance.BeginRecalcSession())
            {
                foreach (var g in neu)
                {
                    g.RecalcG47NewAsync(false).GetAwaiter().GetResult();
                }
            }

            // A good whose written version still equals its snapshot was not rewritten by the new
            // path, so matching lines on that good would prove nothing.
            foreach (var g in neu.Where(g => G47LinesVersion.Written(g) == neuocherednost[g]))
            {
                mismatches.Add($"товар#{g.GoodyNum}: новый механизм не пересчитал товар КТС");
            }

            CollectMismatches(old, neu, mismatches);

            Assert.AreEqual(0, mismatches.Count,
                "КТС: новый механизм расходится со старым:" + System.Environment.NewLine
                                                          + string.Join(System.Environment.NewLine, mismatches));
        }

        /// <summary>
        /// The file is read twice. FileService supplies the КТС object, and a separately loaded GTD
        /// supplies the currency list, the document number and the group 36 preferences.
        /// </summary>
        internal static KTS2 LoadKts(string path)
        {
            var fileService = new FileService();
            fileService.LoadFile(path);
            Assert.IsTrue(fileService.HasKTS, "в файле нет КТС");

            var gtd = new GTD(null, null);
            gtd.LoadFromFile(path);

            var kts = fileService.GetKTS(gtd.CurrencyList, null);
            kts.DTDocumentID = gtd.NumID;
            kts.DT = gtd;

            // Preferences are copied by index and stop at the shorter list. For example, with 3
            // GTD goods and 2 КТС goods, only indices 0 and 1 are copied.
            for (var i = 0; i < gtd.Goodys.Count && i < kts.Goodys.Count; i++)
            {
                kts.Goodys[i].Preferencii = gtd.Goodys[i].g36;
            }

            for (var i = 0; i < gtd.ListGoodys.Count && i < kts.ListGoodys.Count; i++)
            {
                kts.ListGoodys[i].Preferencii = gtd.ListGoodys[i].g36;
            }

            return kts;
        }

        /// <summary>
        ///     Построчное сравнение строк гр. 47 товаров по всем полям, затем итоговой суммы гр. 47
        ///     и кодов преференций гр. 36.
        /// </summary>
        private static void CollectMismatches(IReadOnlyList<KTSGoody2> oldGoodys, IReadOnlyList<KTSGoody2> newGoodys, List<string> mismatches)
        {
            if (oldGoodys.Count != newGoodys.Count)
            {
                mismatches.Add($"разное число товаров old={oldGoodys.Count}, new={newGoodys.Count}");
                return;
            }

            for (var goodIndex = 0; goodIndex < oldGoodys.Count; goodIndex++)
            {
                var oldLines = oldGoodys[goodIndex].g47.List;
                var newLines = newGoodys[goodIndex].g47.List;
                var goodyNum = oldGoodys[goodIndex].GoodyNum;
                // A line count mismatch skips the field checks and also the total and group 36
                // checks for that good.
                if (oldLines.Count != newLines.Count)
                {
                    mismatches.Add($"товар#{goodyNum}: разное число строк гр.47 old={oldLines.Count}, new={newLines.Count} " +
                                   $"[old: {Describe(oldLines)}] [new: {Describe(newLines)}]");
                    continue;
                }

                for (var i = 0; i < oldLines.Count; i++)
                {
                    var prefix = $"товар#{goodyNum} строка{i} ({oldLines[i].PaymentModeCode})";
                    Compare(mismatches, prefix, "ItemType", oldLines[i].ItemType, newLines[i].ItemType);
                    Compare(mismatches, prefix, "PaymentType", oldLines[i].PaymentType, newLines[i].PaymentType);
                    Compare(mismatches, prefix, "PaymentModeCode", oldLines[i].PaymentModeCode, newLines[i].PaymentModeCode);
                    Compare(mismatches, prefix, "PaymentCode", oldLines[i].PaymentCode, newLines[i].PaymentCode);
                    Compare(mismatches, prefix, "TaxBase", oldLines[i].TaxBase, newLines[i].TaxBase);
                    Compare(mismatches, prefix, "TaxBaseSpec", oldLines[i].TaxBaseSpec, newLines[i].TaxBaseSpec);
                    Compare(mismatches, prefix, "Rate", oldLines[i].Rate, newLines[i].Rate);
                    Compare(mismatches, prefix, "RateSpec", oldLines[i].RateSpec, newLines[i].RateSpec);
                    Compare(mismatches, prefix, "RateTotal", oldLines[i].RateTotal, newLines[i].RateTotal);
                    Compare(mismatches, prefix, "RateTotal2", oldLines[i].RateTotal2, newLines[i].RateTotal2);
                    Compare(mismatches, prefix, "PaymentAmount", oldLines[i].PaymentAmount, newLines[i].PaymentAmount);
                    Compare(mismatches, prefix, "RateCurrencyCode2", oldLines[i].RateCurrencyCode2, newLines[i].RateCurrencyCode2);
                    // Comparing runtime type names catches lines of different G47Item subclasses
                    // even when all their fields match.
                    Compare(mismatches, prefix, "Type", oldLines[i].GetType().Name, newLines[i].GetType().Name);
                    Compare(mismatches, prefix, "PrecedingPaymentAmount", oldLines[i].PrecedingPaymentAmount, newLines[i].PrecedingPaymentAmount);
                    Compare(mismatches, prefix, "ChangeAmount", oldLines[i].ChangeAmount, newLines[i].ChangeAmount);
                }

                // The total is read through G47, while the lines above come from g47.
                Compare(mismatches, $"товар#{goodyNum}", "G47.TotalAmount", oldGoodys[goodIndex].G47.TotalAmount, newGoodys[goodIndex].G47.TotalAmount);

                // The КТС goods are assigned to GTDGoody variables to reach g36, so preference
                // codes changed by either calculation show up as mismatches.
                GTDGoody oldG36 = oldGoodys[goodIndex];
                GTDGoody newG36 = newGoodys[goodIndex];
                Compare(mismatches, $"товар#{goodyNum}", "g36.Duty", oldG36.g36.Duty.Code, newG36.g36.Duty.Code);
                Compare(mismatches, $"товар#{goodyNum}", "g36.Excise", oldG36.g36.Excise.Code, newG36.g36.Excise.Code);
                Compare(mismatches, $"товар#{goodyNum}", "g36.NDS", oldG36.g36.NDS.Code, newG36.g36.NDS.Code);
            }
        }

        /// <summary>Сравнивает значение поля и при расхождении добавляет его описание.</summary>
        private static void Compare<T>(List<string> mismatches, string prefix, string field, T oldValue, T newValue)
        {
            // Values are compared as text when either side is a string or both are null, with null
            // read as empty, so old null and new "" count as equal. Otherwise object.Equals is
            // used, so a null on only one side is a mismatch.
            var same = oldValue is string || newValue is string || oldValue == null && newValue == null
                ? string.Equals(oldValue as string ?? "", newValue as string ?? "")
                : Equals(oldValue, newValue);
            if (!same)
            {
                // The cast to object lets ?? print the word null for a missing value of any type.
                mismatches.Add($"{prefix}: {field} old='{(object)oldValue ?? "null"}', new='{(object)newValue ?? "null"}'");
            }
        }

        private static string Describe(IEnumerable<G47Item> lines) => string.Join(", ", lines.Select(l => $"{l.PaymentModeCode}/{l.PaymentCode}:{l.PaymentAmount}"));
    }
}
