/*
 * Runs end-to-end checks of the new gr.47 recalculation on KDT and KTS documents loaded from the
 * deployed TST-85 files. Each test applies a series of edits, triggers RecalcG47NewAsync and then
 * asserts on the line types, PrevCode uniqueness and completion events. RunOnDispatcher runs each
 * test body on one shared STA dispatcher thread created by UiDispatcher. CaptureStatusAsync
 * records events from the static G47RecalcStatus.RecalcCompleted while that body runs. Assertions
 * run afterwards on the test thread, once the dispatcher has drained its queued work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Service.G47Recalc;
using Broker.Services;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G47
{
    /// <summary>
    /// End-to-end-тесты нового механизма пересчёта гр.47 на реальных КДТ/КТС: каждая строка гр.47
    /// доводится надстройкой, строки PrevCode не дублируются, пересчёт завершается без ошибки.
    /// </summary>
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-85", @"TestDocuments\TST-85")]
    public class NewMechanismRuntimeTests : BaseDbTest
    {
        /// <summary>код вида платежа, которым помечается строка гр.47 с PrevCode</summary>
        private const string PrevCodeMarker = "2010";

        /// <summary>
        /// Lock that serializes dispatcher creation, so that parallel tests cannot start two UI
        /// threads.
        /// </summary>
        private static readonly object UiSync = new object();
        /// <summary>
        /// Cached dispatcher that is reused across tests until its shutdown starts.
        /// </summary>
        private static Dispatcher _ui;

        /// <summary>
        /// Пачка правок товара КДТ подряд, затем пересчёт гр.47 новым механизмом: все строки гр.47
        /// доведены надстройкой, строка PrevCode ровно одна и не продублирована.
        /// </summary>
        [TestMethod]
        [TestCategory("G47")]
        public void Kdt_BurstOfEdits_LinesFinalizedOnce()
        {
            // These are declared outside the lambda so that the checks after RunOnDispatcher can
            // read what the dispatcher body produced.
            KdtDoc doc = null;
            GTDGoody goody = null;
            List<G47RecalcCompletedEventArgs> events = null;

            RunOnDispatcher(async () =>
            {
                doc = LoadKdt();
                goody = doc.Goods.First(g => !g.IsTotalGoody && g.g47.List.Count > 0);

                events = await CaptureStatusAsync(async () =>
                {
                    MarkPrevCodeLine(goody);
                    // Guard: the duplicate and loss checks below prove nothing unless exactly one
                    // marked line exists before the edits.
                    Assert.AreEqual(1, CountPrevCodeLines(goody.g47.List), "тест не подготовил строку PrevCode");

                    // The three edits are not awaited one by one, so any recalculations they start
                    // overlap with the explicit recalculation awaited below.
                    goody.g38 = goody.g38 + 1M;
                    goody.g42.Count = goody.g42.Count + 1M;
                    goody.g38 = goody.g38 + 1M;
                    await goody.RecalcG47NewAsync(false);
                });
            });

            // This runs only after RunOnDispatcher has waited for the dispatcher to go idle, so
            // late recalculations have already landed.
            AssertFinalized(goody, "пачка правок", expectPrevCode: true);
            Assert.IsTrue(events.Count > 0, "пересчёт не завершился ни разу");
            // Success is judged by the most recent completion event, not by every event.
            Assert.IsFalse(events.Last().Failed, "статус: " + events.Last().Message);
        }

        /// <summary>
        /// Детализация товара КДТ с последующим пересчётом гр.47 детализации и исходного товара:
        /// у обоих строки доведены надстройкой, у исходного товара сохраняется одна строка PrevCode.
        /// </summary>
        [TestMethod]
        [TestCategory("G47")]
        public void Kdt_DetailGoody_LinesFinalizedOnce()
        {
            KdtDoc doc = null;
            GTDGoody source = null;
            GTDGoody detail = null;
            int countBefore = 0;
            List<G47RecalcCompletedEventArgs> events = null;

            RunOnDispatcher(async () =>
            {
                doc = LoadKdt();
                source = doc.Goods.First(g => !g.IsTotalGoody && g.g47.List.Count > 0);
                // The goods count is captured so the check below can show that detailing appended
                // exactly one goody.
                countBefore = doc.Goods.Count;

                events = await CaptureStatusAsync(async () =>
                {
                    MarkPrevCodeLine(source);

                    await doc.DetailAsync(source);
                    // The new goody is assumed to be the last one in the list.
                    detail = doc.Goods.Last();

                    // The detail is recalculated first and the source second, so the source keeps
                    // its PrevCode line through a recalculation that follows detailing.
                    await detail.RecalcG47NewAsync(false);
                    await source.RecalcG47NewAsync(false);
                });
            });

            Assert.AreEqual(countBefore + 1, doc.Goods.Count, "детализация не добавила товар");
            Assert.AreNotSame(source, detail);
            AssertFinalized(detail, "детализация", expectPrevCode: false);
            AssertFinalized(source, "исходный товар после детализации", expectPrevCode: true);
            // Unlike the other tests, zero completion events are accepted here; only a failed last
            // event fails the test, and LastOrDefault keeps the message safe when the list is
            // empty.
            Assert.IsFalse(events.Count > 0 && events.Last().Failed, "статус: " + events.LastOrDefault()?.Message);
        }

        /// <summary>
        /// Переключение автоматического расчёта гр.47 КТС и пачка правок веса: товар пересчитан новым
        /// механизмом, все строки — строки КТС, итог равен сумме начисляемых строк.
        /// </summary>
        [TestMethod]
        [TestCategory("G47")]
        public void Kts_ButtonAndBurst_LinesFinalizedOnce()
        {
            BrokerDataClasses.KTS.KTS2 kts = null;
            BrokerDataClasses.KTS.KTSGoody2 goody = null;
            int writtenBefore = 0;
            List<G47RecalcCompletedEventArgs> events = null;
            sprPaymentSpecific payable = null;

            RunOnDispatcher(async () =>
            {
                kts = KtsNewVsOldRecalcDiffTests.LoadKts(Path.Combine(BaseTest.fDocPath, "TST-85", "HasKTS.xd3"));
                goody = kts.Goodys.First(g => !((GTDGoody)g).IsTotalGoody);

                events = await CaptureStatusAsync(async () =>
                {
                    // This snapshot is compared after the run; if the value is unchanged, the new
                    // mechanism did not rewrite this goody's lines.
                    writtenBefore = G47LinesVersion.Written(goody);
                    // Turning auto-calc off and back on has the same effect as pressing the toggle
                    // button.
                    kts.AutoCalcG47 = false;
                    kts.AutoCalcG47 = true;

                    goody.GrossWeightQuantity = goody.GrossWeightQuantity + 1M;
                    goody.GrossWeightQuantity = goody.GrossWeightQuantity + 1M;
                    goody.GrossWeightQuantity = goody.GrossWeightQuantity + 1M;
                    await ((GTDGoody)goody).RecalcG47NewAsync(false);
                });
            });

            Assert.AreNotEqual(writtenBefore, G47LinesVersion.Written(goody), "новый механизм не пересчитал товар КТС");
            var lines = ((GTDGoody)goody).g47.List.ToList();
            Assert.IsTrue(lines.Count > 0, "гр.47 КТС пуста");
            // Every line must be a KTSG47Item; any other type means the KTS extension did not
            // finalize it.
            var noKtsLine = lines.Where(l => !(l is BrokerDataClasses.KTS.KTSG47Item)).ToList();
            Assert.AreEqual(0, noKtsLine.Count, "строки без доводки надстройкой КТС: " + Describe(noKtsLine));

            // The payment dictionary for the document date supplies PaymentPayable, which decides
            // which lines count toward the total.
            payable = (sprPaymentSpecific)AppData.Dictionarys.GetDictionary(42, kts.DTNumber.Date);
            // The total must equal the sum of ChangeAmount over payable lines only; for example,
            // payable lines of 100 and 50 plus a non-payable line of 20 require a total of 150.
            Assert.AreEqual(lines.Where(l => payable.PaymentPayable(l.PaymentCode)).Sum(l => l.ChangeAmount),
                goody.G47.TotalAmount,
                "итог КТС не пересчитан после доводки");

            Assert.IsTrue(events.Count > 0, "пересчёт не завершился ни разу");
            Assert.IsFalse(events.Last().Failed, "статус: " + events.Last().Message);
        }

        // ------------------------------------------------------------- helpers

        /// <summary>
        /// Выполняет async-тело на UI-диспетчере (Application с STA-потоком, если он ещё не
        /// существует) и ждёт завершения, после чего несколько раз дожидается простоя диспетчера.
        /// </summary>
        internal static void RunOnDispatcher(Func<Task> body)
        {
            Dispatcher dispatcher = UiDispatcher();
            // Unwrap yields the task of the async body itself rather than only its start, and
            // GetResult blocks the test thread and rethrows assertion failures without an
            // AggregateException wrapper.
            dispatcher.InvokeAsync(body).Task.Unwrap().GetAwaiter().GetResult();
            // Three rounds of a 300 ms sleep followed by an ApplicationIdle invoke, which returns
            // only after higher-priority queued work has run. This lets work posted after the body
            // finished complete before the assertions run.
            for (int i = 0; i < 3; i++)
            {
                Thread.Sleep(300);
                dispatcher.Invoke(() => { }, DispatcherPriority.ApplicationIdle);
            }
        }

        private static Dispatcher UiDispatcher()
        {
            lock (UiSync)
            {
                if (_ui != null && !_ui.HasShutdownStarted) return _ui;
                // WPF allows one Application per AppDomain, so an existing Application's
                // dispatcher is adopted instead of creating another one.
                if (Application.Current != null && !Application.Current.Dispatcher.HasShutdownStarted)
                    return _ui = Application.Current.Dispatcher;

                Exception error = null;
                var ready = new ManualResetEventSlim();
                // Otherwise a dedicated thread hosts a new Application and its message loop.
                var thread = new Thread(() =>
                {
                    try
                    {
                        // OnExplicitShutdown keeps the Application running even though it never
                        // opens a window.
                        _ui = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown }.Dispatcher;
                        // With this context set, awaits inside test bodies resume on this
                        // dispatcher thread.
                        SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(_ui));
                        // The signal comes before Dispatcher.Run, because Run blocks for the life
                        // of the thread.
                        ready.Set();
                        Dispatcher.Run();
                    }
                    catch (Exception e) { error = e; ready.Set(); }
                })
                {
                    // A background thread does not keep the test process alive after the run ends.
                    IsBackground = true,
                    Name = "G47 test UI"
                };
                // WPF requires an STA thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();
                // The startup error is rethrown on the caller's thread with its original stack
                // trace preserved.
                if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
                return _ui;
            }
        }

        /// <summary>Первой основной строке гр.47 проставляется PrevCode-маркер</summary>
        private static void MarkPrevCodeLine(GTDGoody goody)
        {
            // Only a Main line whose payment mode code is not the marker value is eligible.
            G47Item line = goody.g47.List.FirstOrDefault(l =>
                l.ItemType == G47ItemType.Main && l.PaymentModeCode != PrevCodeMarker);
            Assert.IsNotNull(line, "нет основной строки для пометки PrevCode");
            // Only the KDT and KDTKTS line subclasses carry PrevCode; a plain line fails the test
            // immediately.
            switch (line)
            {
                case BrokerDataClasses.KDT.G47ItemKdt kdt:
                    kdt.PrevCode = PrevCodeMarker;
                    break;
                case BrokerDataClasses.KDTKTS.G47ItemKDTKTS kts:
                    kts.PrevCode = PrevCodeMarker;
                    break;
                default:
                    Assert.Fail("строка гр.47 не доведена надстройкой ещё до теста: " + line.GetType().Name);
                    break;
            }
        }

        /// <summary>строки гр.47 с проставленным PrevCode</summary>
        private static int CountPrevCodeLines(IEnumerable<G47Item> lines) =>
            lines.Count(l => (l is BrokerDataClasses.KDT.G47ItemKdt kdt && !string.IsNullOrEmpty(kdt.PrevCode)) ||
                             (l is BrokerDataClasses.KDTKTS.G47ItemKDTKTS kts && !string.IsNullOrEmpty(kts.PrevCode)));

        /// <summary>
        /// Проверка доведённости гр.47: нет строк без доводки надстройкой (голый G47Item), строки
        /// PrevCode не повторяются по коду вида платежа и типу строки, при ожидании — ровно одна
        /// </summary>
        private static void AssertFinalized(GTDGoody goody, string stage, bool expectPrevCode)
        {
            var lines = goody.g47.List.ToList();
            // The exact type comparison matters: subclass lines pass, and only plain G47Item
            // instances count as unfinalized.
            var bare = lines.Where(l => l.GetType() == typeof(G47Item)).ToList();
            Assert.AreEqual(0, bare.Count, stage + ": строки без доводки надстройкой: " + Describe(bare));

            var prevLines = lines
                .Where(l => (l is BrokerDataClasses.KDT.G47ItemKdt kdt && !string.IsNullOrEmpty(kdt.PrevCode)) ||
                            (l is BrokerDataClasses.KDTKTS.G47ItemKDTKTS kts && !string.IsNullOrEmpty(kts.PrevCode)))
                .ToList();
            // The key joins the payment mode code and the item type; two PrevCode lines sharing
            // both produce an entry like "code|Main x2".
            var dups = prevLines
                .GroupBy(l => l.PaymentModeCode + "|" + l.ItemType.ToString())
                .Where(g => g.Count() > 1)
                .Select(g => g.Key + " x" + g.Count())
                .ToList();
            Assert.AreEqual(0, dups.Count, stage + ": строки PrevCode продублированы: " + string.Join(", ", dups)
                                           + " [" + Describe(lines) + "]");

            // When a PrevCode line is not expected, zero or one is allowed, provided there are no
            // duplicates.
            if (expectPrevCode)
                Assert.AreEqual(1, prevLines.Count, stage + ": строка PrevCode потеряна [" + Describe(lines) + "]");
        }

        /// <summary>
        /// This builds a failure-message text such as "Type:code:Main(prev marker)" for each line.
        /// </summary>
        private static string Describe(IEnumerable<G47Item> lines) =>
            string.Join(", ", lines.Select(l =>
                l.GetType().Name + ":" + l.PaymentModeCode + ":" + l.ItemType.ToString()
                + (l is BrokerDataClasses.KDT.G47ItemKdt kdt && !string.IsNullOrEmpty(kdt.PrevCode) ? "(prev " + kdt.PrevCode + ")" : "")
                + (l is BrokerDataClasses.KDTKTS.G47ItemKDTKTS kts && !string.IsNullOrEmpty(kts.PrevCode) ? "(prev " + kts.PrevCode + ")" : "")));

        /// <summary>
        /// Подписывается на статусы пересчёта на время action, ждёт его завершения, отписывается и
        /// возвращает пойманные события
        /// </summary>
        private static async Task<List<G47RecalcCompletedEventArgs>> CaptureStatusAsync(Func<Task> action)
        {
            var events = new List<G47RecalcCompletedEventArgs>();
            // The handler and the final copy both lock the list, in case the event is raised off
            // the dispatcher thread.
            EventHandler<G47RecalcCompletedEventArgs> handler = (_, e) => { lock (events) events.Add(e); };
            G47RecalcStatus.RecalcCompleted += handler;
            // Unsubscribing in finally keeps the static event from holding this handler, and
            // collecting later tests' events, when the action throws.
            try { await action(); }
            finally { G47RecalcStatus.RecalcCompleted -= handler; }
            // A copy is returned so that the caller's list is independent of the handler.
            lock (events) return events.ToList();
        }

        /// <summary>Товары КДТ и действие детализации товара</summary>
        private sealed class KdtDoc
        {
            public IList<GTDGoody> Goods;
            /// <summary>
            /// This delegate hides whether the goody is detailed through a KDT or a KDTKTS
            /// document, and it casts the goody to that document's goody type.
            /// </summary>
            public Func<GTDGoody, Task> DetailAsync;
        }

        private static KdtDoc LoadKdt()
        {
            string path = Path.Combine(BaseTest.fDocPath, "TST-85", "HasKDT.xd3");
            AssertHelper.IsFileExist(path);

            // The GTD is loaded separately from the same file and passed to SetReferences as the
            // document's reference.
            var gtdFile = new GTD(null, null);
            gtdFile.LoadFromFile(path);

            var fileService = new FileService();
            fileService.LoadFile(path);
            Assert.IsTrue(fileService.HasKDT, "в файле нет КДТ");

            // KDTKTS files take their own branch, which additionally assigns the loaded GTD to
            // kts.DT.
            if (fileService.IsKDTKTS)
            {
                var kts = fileService.GetKDTKTS(null);
                fileService.SetReferencesKDTKTS(kts, gtdFile);
                kts.DT = gtdFile;
                ((GTD)kts).AutoCalcG47 = true;
                return new KdtDoc { Goods = ((GTD)kts).Goodys, DetailAsync = g => kts.DetailGoodyNewAsync((BrokerDataClasses.KDTKTS.KDTKTSGoody)g) };
            }
            var kdt = fileService.GetKDT(null);
            fileService.SetReferencesKDT(kdt, gtdFile);
            ((GTD)kdt).AutoCalcG47 = true;
            return new KdtDoc { Goods = ((GTD)kdt).Goodys, DetailAsync = g => kdt.DetailGoodyNewAsync((BrokerDataClasses.KDT.KDTGoody)g) };
        }
    }
}
