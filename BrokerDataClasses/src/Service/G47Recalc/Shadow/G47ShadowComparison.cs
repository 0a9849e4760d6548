/*
 * Runs one queued shadow job. Unless postponed, it loads the job's document twice from its file,
 * recalculates one copy with the old mechanism and the other with the new one, then snapshots and
 * compares the two. For the run it swaps global state (the routing flag and the UIService prompt
 * delegates) and restores it in finally. Differences from modes A and B go into one result, which
 * is passed to G47ShadowQueue.Complete and logged. Postponed jobs go back through
 * G47ShadowQueue.Release instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using BrokerDataClasses.KTS;
using KDTDocument = BrokerDataClasses.KDT.KDT;
using KDTKTSDocument = BrokerDataClasses.KDTKTS.KDTKTS;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Сверка задания теневого пересчёта: документ задания дважды загружается из его файла и считается старым
    /// (GTDGoody.CalcG47Lines) и новым (G47RecalcOrchestrator) механизмами, снимки гр.47 сравниваются.
    /// Режим A - пересчёт документа как после открытия; режим B (если задание его разрешает и журнал документа
    /// помнит главную кнопку пересчёта по всем товарам) - пересчёт с новым запросом ставок.
    /// Вопросы расчётов на время сверки получают ответы без окон; настройки берутся из задания.
    /// </summary>
    public class G47ShadowComparison
    {
        private readonly G47ShadowQueuedJob fJob;
        private readonly G47ShadowConfig fConfig;
        private readonly Action<string> fLog;
        private readonly Func<string> fPostponeReason;
        private readonly Func<Task> fIdle;

        /// <summary>
        /// postponeReason - почему сверку нельзя проводить сейчас (null - можно); idle - ожидание, которое
        /// даёт отработать очереди интерфейса между шагами расчёта.
        /// </summary>
        public G47ShadowComparison(G47ShadowQueuedJob job, G47ShadowConfig config, Action<string> log, Func<string> postponeReason, Func<Task> idle)
        {
            fJob = job;
            fConfig = config;
            fLog = log;
            fPostponeReason = postponeReason;
            fIdle = idle;
        }

        public async Task<G47ShadowResult> RunAsync()
        {
            var result = new G47ShadowResult { JobId = fJob.Job.JobId };
            // A non-null reason postpones the job. It is released back to the queue with a retry
            // time of now plus PostponeDelay (10 minutes by default), and nothing is recalculated.
            string reason = fPostponeReason == null ? null : fPostponeReason();
            if (reason != null)
            {
                result.Outcome = G47ShadowOutcome.Postponed;
                result.Reason = reason;
                G47ShadowQueue.Release(fJob, DateTime.Now + fConfig.PostponeDelay);
                Log(result);
                return result;
            }

            // Saves the routing flag and each prompt delegate before replacing them, so that
            // finally can put the interactive versions back even when a recalculation throws.
            bool useNewMechanism = G47RecalcRouting.UseNewMechanism;
            var chooseRate = UIService.ChooseRateDelegate;
            var selectRates = UIService.SelectRatesDelegate;
            var loadRates = UIService.IsNeedLoadRatesFromDBDelegate;
            var clearPayments = UIService.NeedClearPaymentsDelegate;
            var massAntiDump = UIService.MassAntiDumpDelegate;
            var rateConflicts = UIService.RateConflictsDelegate;
            // Every rate choice goes through Choose: a single prompt, a list selection, or a
            // new-mechanism conflict. Both mechanisms thus pick the same rate, and differences
            // come from the calculation itself.
            UIService.ChooseRateDelegate = request => Choose(request.Rates);
            UIService.SelectRatesDelegate = (type, goodyNum, tnved, rates) => Choose(rates);
            // These yes/no prompts are answered No without showing a window.
            UIService.IsNeedLoadRatesFromDBDelegate = (message, caption, button, icon) => MessageBoxResult.No;
            UIService.NeedClearPaymentsDelegate = (message, caption, button, icon) => MessageBoxResult.No;
            UIService.MassAntiDumpDelegate = message => MessageBoxResult.No;
            UIService.RateConflictsDelegate = conflicts => new RateResolution(conflicts.ToDictionary(c => c.Key, c => Choose(c.Candidates)), null, false);
            try
            {
                if (fJob.Settings != null)
                    PropertiesData.ApplyProperties(fJob.Settings, false);
                var diffs = new List<GoodyDiff>();
                await RunModeAsync("A", false, result, diffs);
                if (fJob.Job.ModeB && fJob.Journal != null && fJob.Journal.Triggers.Any(t => t.Kind == RecalcKind.BtnMain && t.AllGoods))
                    await RunModeAsync("B", true, result, diffs);
                // Matched requires no differences from either mode, since the diffs of A and B
                // accumulate in one list.
                result.Outcome = diffs.Count == 0 ? G47ShadowOutcome.Matched : G47ShadowOutcome.Mismatched;
                if (diffs.Count > 0)
                {
                    result.Error = new G47ShadowError { Kind = G47ShadowErrorKind.Diff };
                    result.Error.Diffs.AddRange(diffs);
                }
            }
            catch (Exception ex)
            {
                result.Outcome = G47ShadowOutcome.Failed;
                result.Reason = ex.Message;
                result.Error = new G47ShadowError { Kind = G47ShadowErrorKind.Exception };
                // Records the whole inner-exception chain, outermost first.
                for (Exception inner = ex; inner != null; inner = inner.InnerException)
                    result.Error.Exceptions.Add(G47ShadowException.From(inner));
            }
            finally
            {
                G47RecalcRouting.UseNewMechanism = useNewMechanism;
                UIService.ChooseRateDelegate = chooseRate;
                UIService.SelectRatesDelegate = selectRates;
                UIService.IsNeedLoadRatesFromDBDelegate = loadRates;
                UIService.NeedClearPaymentsDelegate = clearPayments;
                UIService.MassAntiDumpDelegate = massAntiDump;
                UIService.RateConflictsDelegate = rateConflicts;
            }
            // Both a successful run and a caught exception end here, so the queue learns the
            // outcome of every job that was not postponed.
            G47ShadowQueue.Complete(fJob, result);
            Log(result);
            return result;
        }

        private async Task RunModeAsync(string mode, bool requestRates, G47ShadowResult result, List<GoodyDiff> diffs)
        {
            // Each mechanism gets its own freshly loaded copy, so the new mechanism never sees
            // values the old one wrote.
            object old = Load();
            G47RecalcRouting.UseNewMechanism = false;
            foreach (GTDGoody goody in Goods(old))
            {
                // In mode B, Rates.list_autorate is emptied before each good and true is passed to
                // CalcG47Lines; mode A does neither.
                if (requestRates)
                    Rates.list_autorate.Clear();
                goody.CalcG47Lines(requestRates);
            }
            // Lets the UI queue run between steps; without an idle callback it returns at once.
            await Idle();

            object neu = Load();
            G47RecalcRouting.UseNewMechanism = true;
            // The new mechanism gets a resolver that forwards to UIService.RateConflictsDelegate.
            // At this point that delegate is the substitute built on Choose.
            await G47RecalcOrchestrator.CreateWith(new DelegateConflictResolver(), null).RecalcAsync(Goods(neu), false);
            await Idle();

            // Snapshots leave out total goods and cover only Goodys, while both recalculations
            // also ran over ListGoodys.
            G47SnapshotCompare compare = G47ShadowComparer.Compare(Snapshot(old), Snapshot(neu));
            diffs.AddRange(compare.AllDiffs());
            // Adds one daily row per mode run, counting this single document. Goods and
            // GoodsMatched are counted over the old snapshot's goods.
            result.Daily.Add(new G47ShadowDailyRow
            {
                Date = DateTime.Today, Mode = mode, DocKind = fJob.Job.DocKind, Docs = 1,
                Goods = compare.GoodsCount, GoodsMatched = compare.GoodsMatched
            });
        }

        /// <summary>
        /// Документ задания по его виду (GTD, KDT, KDTKTS, KTS); у КДТ и КТС - с их ДТ из файла ДТ задания.
        /// </summary>
        private object Load()
        {
            // The job's DT is loaded first when a DT file is present, and attached to KTS, KDT and
            // KDTKTS documents. A plain GTD ignores it, and any other DocKind loads as GTD.
            GTD dt = fJob.DtXmlFile == null ? null : G47ShadowDocumentLoader.LoadGtd(new GTD(), fJob.DtXmlFile, fJob.Job.DtId);
            switch (fJob.Job.DocKind)
            {
                case "KTS":
                    KTS2 kts = G47ShadowDocumentLoader.LoadKts(new KTS2(), fJob.XmlFile, fJob.Job.DocId);
                    kts.DT = dt;
                    return kts;
                case "KDT":
                    KDTDocument kdt = G47ShadowDocumentLoader.LoadGtd(new KDTDocument(), fJob.XmlFile, fJob.Job.DocId);
                    kdt.DT = dt;
                    return kdt;
                case "KDTKTS":
                    KDTKTSDocument kdtKts = G47ShadowDocumentLoader.LoadGtd(new KDTKTSDocument(), fJob.XmlFile, fJob.Job.DocId);
                    kdtKts.DT = dt;
                    return kdtKts;
                default:
                    return G47ShadowDocumentLoader.LoadGtd(new GTD(), fJob.XmlFile, fJob.Job.DocId);
            }
        }

        private static IList<GTDGoody> Goods(object document)
        {
            var kts = document as KTS2;
            if (kts != null)
                return kts.Goodys.Concat(kts.ListGoodys).Cast<GTDGoody>().ToList();
            var gtd = (GTD)document;
            return gtd.Goodys.Concat(gtd.ListGoodys).ToList();
        }

        private static G47DocSnapshot Snapshot(object document)
        {
            var kts = document as KTS2;
            return kts != null ? G47DocSnapshot.Take(kts, false) : G47DocSnapshot.Take((GTD)document, false);
        }

        private async Task Idle()
        {
            if (fIdle != null)
                await fIdle();
        }

        /// <summary>
        /// Ответ без окна, одинаковый для обоих механизмов: ставка, первая по TRStr, затем по Comment.
        /// </summary>
        private static RateInfo Choose(IEnumerable<RateInfo> rates)
        {
            // Sorting by TRStr and then Comment makes the choice independent of candidate order;
            // an empty list yields null.
            return rates.OrderBy(r => r.TRStr).ThenBy(r => r.Comment).FirstOrDefault();
        }

        private void Log(G47ShadowResult result)
        {
            if (fLog != null)
                fLog("Теневой пересчёт гр.47: " + fJob.Job.DocKind + " " + fJob.Job.DocId + " - " + result.Outcome + (result.Reason == null ? "" : " (" + result.Reason + ")"));
        }

        /// <summary>
        /// Конфликты ставок нового механизма решает UIService.RateConflictsDelegate.
        /// </summary>
        private sealed class DelegateConflictResolver : IRateConflictResolver
        {
            public Task<RateResolution> ResolveAsync(IReadOnlyList<RateConflict> conflicts)
            {
                // Reads the delegate at call time, so it uses whatever RunAsync installed for the
                // current run.
                return Task.FromResult(UIService.RateConflictsDelegate(conflicts));
            }
        }
    }
}
