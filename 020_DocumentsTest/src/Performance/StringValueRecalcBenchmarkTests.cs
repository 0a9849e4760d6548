/*
 * Benchmarks time the rebuild of column 31 text on an R2 declaration in grid-like scenarios:
 * editing goods-part or column 40 rows in a filled document, importing 300 goods-part rows or 200
 * column 40 rows, and the same edit or import in deferred mode or under a batch. Each scenario
 * runs its timed action through CountG31StringValueEvents, which counts StringValue notifications
 * raised by g31, and ends the timed part with a read of g31.StringValue so pending lazy work is
 * included. Timings are reported, not asserted; asserts only check the resulting text.
 */
using System;
using System.Diagnostics;
using System.IO;
using BrokerDataClasses;
using Core;
using Sector.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DocumentsTest.Performance
{
    /// <summary>
    /// Измерения пересчёта строкового значения графы 31 документа уровня R2.
    /// Сценарии моделируют действия грида:
    ///  - правка ячейки товарной части / графы 40 (PropertyChanged строки → родитель),
    ///  - импорт ~300 позиций товарной части (массовое добавление подпунктов),
    ///  - то же в отложенном режиме и под батчем StringValueRecalcScheduler.
    /// Числа пишутся в Trace и в benchmark_results.txt в каталоге тестовой сборки.
    /// </summary>
    [TestClass]
    public class StringValueRecalcBenchmarkTests : UnitTests.BaseDbTest
    {
        /// <summary>
        /// Sizes shared by the scenarios; EditCount 50 is below both row counts, so i % rows
        /// touches 50 distinct rows.
        /// </summary>
        private const int GoodsPartRows = 300;
        private const int G40Rows = 200;
        private const int EditCount = 50;

        private static void Report(string scenario, long ms, int g31StringValueEvents)
        {
            string line = string.Format("{0}: {1} ms, событий StringValue гр.31: {2}",
                scenario, ms, g31StringValueEvents);
            Trace.WriteLine("[BENCH] " + line);
            // Appends, so repeated runs accumulate lines in the same file; the prefix is local
            // time of day only.
            File.AppendAllText(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "benchmark_results.txt"),
                DateTime.Now.ToString("HH:mm:ss") + " " + line + Environment.NewLine);
        }

        /// <summary>Документ уровня R2.</summary>
        private static GTD CreateR2Gtd()
        {
            GTD gtd = new GTD(null, null) { Resolution = 2 };
            gtd.Regime.BeginLoad();
            gtd.Regime.RegimeCode = "40";
            gtd.Regime.EndLoad();
            GTDGoody goody = gtd.Goodys[0];
            goody.g37.G37_2 = "77";
            goody.g31.GoodsGroupDescription.GoodsDescription = "ТЕСТОВЫЙ ТОВАР";
            return gtd;
        }

        /// <summary>
        /// Rows are added one by one through List.Add, so each goes through the normal change path;
        /// that per-row cost is what the import scenarios measure.
        /// </summary>
        private static void FillGoodsPart(GTDGoody goody, int rows)
        {
            for (int i = 0; i < rows; i++)
            {
                goody.g31.GoodsGroupDescription.List.Add(new GoodsGroupInformation(goody)
                {
                    GoodsName = "ТОВАР " + i
                });
            }
        }

        private static void FillG40(GTDGoody goody, int rows)
        {
            for (int i = 0; i < rows; i++)
            {
                goody.g40.List.Add(new DocG40(goody)
                {
                    CodeCustom = "55555",
                    DocNumber = (100000 + i).ToString(),
                    GoodDecscription = "СТРОКА СПЕЦИФИКАЦИИ " + i,
                    NetWeightQuantity = 1.5m
                });
            }
        }

        private static int CountG31StringValueEvents(GTDGoody goody, Action action)
        {
            int count = 0;
            System.ComponentModel.PropertyChangedEventHandler handler =
                (s, e) => { if (e.PropertyName == "StringValue") count++; };
            // The handler is attached only for the action; finally detaches it even if the action
            // throws, so the closure does not keep counting later changes.
            goody.g31.PropertyChanged += handler;
            try { action(); }
            finally { goody.g31.PropertyChanged -= handler; }
            return count;
        }

        [TestMethod, TestCategory("Benchmark")]
        public void Benchmark_EditGoodsPartRow()
        {
            GTD gtd = CreateR2Gtd();
            GTDGoody goody = gtd.Goodys[0];
            FillGoodsPart(goody, GoodsPartRows);
            FillG40(goody, G40Rows);

            // The stopwatch starts inside the action, so filling rows above and attaching the
            // handler are outside the measured time.
            Stopwatch sw = new Stopwatch();
            int events = CountG31StringValueEvents(goody, () =>
            {
                sw.Start();
                for (int i = 0; i < EditCount; i++)
                    goody.g31.GoodsGroupDescription.List[i % GoodsPartRows].GoodsName = "ТОВАР ИЗМ " + i;
                // Reading before Stop forces any lazy recalculation into the measured time.
                var s = goody.g31.StringValue;
                sw.Stop();
            });
            Report("Редактирование строки товарной части (" + EditCount + " правок, "
                + GoodsPartRows + " строк 31.1, " + G40Rows + " строк гр.40)",
                sw.ElapsedMilliseconds, events);
            Assert.IsFalse(string.IsNullOrEmpty(goody.g31.StringValue));
        }

        [TestMethod, TestCategory("Benchmark")]
        public void Benchmark_EditG40Row()
        {
            GTD gtd = CreateR2Gtd();
            GTDGoody goody = gtd.Goodys[0];
            FillGoodsPart(goody, GoodsPartRows);
            FillG40(goody, G40Rows);

            Stopwatch sw = new Stopwatch();
            int events = CountG31StringValueEvents(goody, () =>
            {
                sw.Start();
                for (int i = 0; i < EditCount; i++)
                    goody.g40.List[i % G40Rows].GoodDecscription = "СТРОКА ИЗМ " + i;
                var s = goody.g31.StringValue;
                sw.Stop();
            });
            Report("Редактирование строки гр.40 (" + EditCount + " правок, "
                + GoodsPartRows + " строк 31.1, " + G40Rows + " строк гр.40)",
                sw.ElapsedMilliseconds, events);
            Assert.IsTrue((goody.g31.StringValue ?? "").Contains("11."),
                "Текст гр.31 должен содержать блок 31.11 (СТЗ из гр.40)");
        }

        [TestMethod, TestCategory("Benchmark")]
        public void Benchmark_ImportGoodsPart()
        {
            GTD gtd = CreateR2Gtd();
            GTDGoody goody = gtd.Goodys[0];

            Stopwatch sw = new Stopwatch();
            int events = CountG31StringValueEvents(goody, () =>
            {
                sw.Start();
                // Unlike the edit scenarios, the fill itself is timed, starting from a goods item
                // with no goods-part rows.
                FillGoodsPart(goody, GoodsPartRows);
                var s = goody.g31.StringValue;
                sw.Stop();
            });
            Report("Импорт товарной части (" + GoodsPartRows + " строк)",
                sw.ElapsedMilliseconds, events);
            Assert.IsFalse(string.IsNullOrEmpty(goody.g31.StringValue));
        }

        [TestMethod, TestCategory("Benchmark")]
        public void Benchmark_EditGoodsPartRow_Deferred()
        {
            GTD gtd = CreateR2Gtd();
            GTDGoody goody = gtd.Goodys[0];
            FillGoodsPart(goody, GoodsPartRows);
            FillG40(goody, G40Rows);

            System.Collections.Generic.List<Action> posted = new System.Collections.Generic.List<Action>();
            // The action runs the posted flushes itself after the edits, so their cost is inside
            // the timing.
            StringValueRecalcScheduler.Install(posted.Add);
            try
            {
                Stopwatch sw = new Stopwatch();
                int events = CountG31StringValueEvents(goody, () =>
                {
                    sw.Start();
                    for (int i = 0; i < EditCount; i++)
                        goody.g31.GoodsGroupDescription.List[i % GoodsPartRows].GoodsName = "ТОВАР ИЗМ " + i;
                    // Index loop so flushes posted while running are also executed.
                    for (int i = 0; i < posted.Count; i++)
                        posted[i]();
                    var s = goody.g31.StringValue;
                    sw.Stop();
                });
                Report("Редактирование строки товарной части, отложенный режим (" + EditCount
                    + " правок, " + GoodsPartRows + " строк 31.1, " + G40Rows + " строк гр.40)",
                    sw.ElapsedMilliseconds, events);
            }
            finally
            {
                // In finally, so synchronous mode is restored even if the timed code throws; the
                // scheduler tests show it also flushes anything still queued before the assert
                // below.
                StringValueRecalcScheduler.Uninstall();
            }
            Assert.IsFalse(string.IsNullOrEmpty(goody.g31.StringValue));
        }

        [TestMethod, TestCategory("Benchmark")]
        public void Benchmark_ImportGoodsPart_Batch()
        {
            GTD gtd = CreateR2Gtd();
            GTDGoody goody = gtd.Goodys[0];

            Stopwatch sw = new Stopwatch();
            int events = CountG31StringValueEvents(goody, () =>
            {
                sw.Start();
                // Disposing the batch runs the single flush before the read, so per the scheduler
                // tests the read finds nothing pending.
                using (StringValueRecalcScheduler.BeginBatch())
                    FillGoodsPart(goody, GoodsPartRows);
                var s = goody.g31.StringValue;
                sw.Stop();
            });
            Report("Импорт товарной части, пакетный режим (" + GoodsPartRows + " строк)",
                sw.ElapsedMilliseconds, events);
            Assert.IsFalse(string.IsNullOrEmpty(goody.g31.StringValue));
        }

        [TestMethod, TestCategory("Benchmark")]
        public void Benchmark_ImportG40()
        {
            GTD gtd = CreateR2Gtd();
            GTDGoody goody = gtd.Goodys[0];
            // Ten goods-part rows give column 31 some text up front; only the column 40 import is
            // timed.
            FillGoodsPart(goody, 10);

            Stopwatch sw = new Stopwatch();
            int events = CountG31StringValueEvents(goody, () =>
            {
                sw.Start();
                FillG40(goody, G40Rows);
                var s = goody.g31.StringValue;
                sw.Stop();
            });
            Report("Импорт строк гр.40 (" + G40Rows + " строк)", sw.ElapsedMilliseconds, events);
            Assert.IsFalse(string.IsNullOrEmpty(goody.g31.StringValue));
        }
    }
}
