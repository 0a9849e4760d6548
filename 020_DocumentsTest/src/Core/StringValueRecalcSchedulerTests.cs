/*
 * Unit tests pin down the static StringValueRecalcScheduler with two SaveObject subclasses: one
 * counts its ReCalcStringValue calls, the other always throws. With no dispatcher installed, every
 * change recalculates at once. After Install, changes are queued and a single flush is posted
 * through the dispatcher, while a read of StringValue recalculates at once and leaves the later
 * flush nothing to do. BeginBatch defers recalcs until the outermost scope is disposed, a throwing
 * object does not stop the others, and Uninstall flushes what is pending.
 */
using System;
using System.Collections.Generic;
using BrokerDataClasses;
using Core;
using Sector.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.Core
{
    /// <summary>
    /// Диспетчер отложенного пересчёта строкового значения: объединение пересчётов в пакете,
    /// ленивое чтение до досчёта, обработка исключений в Flush, защита от фоновых Flush'ей.
    /// Локальный распределитель очереди задаётся через <see cref="StringValueRecalcScheduler.Install"/>.
    /// </summary>
    [TestClass]
    public class StringValueRecalcSchedulerTests
    {
        [TestCleanup]
        public void Cleanup()
        {
            // Batch and Install state live in the static scheduler, so each test resets it to
            // synchronous mode here.
            StringValueRecalcScheduler.Uninstall();
        }

        /// <summary>Объект со считаемым вычислением StringValue.</summary>
        private class CountingObject : SaveObject
        {
            /// <summary>
            /// Tests compare this against a value read after construction, since constructing the
            /// object may already recalc.
            /// </summary>
            public int RecalcCount;

            private string fValue = "";
            public string Value
            {
                get { return fValue; }
                set
                {
                    // Equal assignments raise no change, so only real changes reach the scheduler.
                    if (fValue == value)
                        return;
                    fValue = value;
                    // In these tests this change notification is what either recalculates
                    // immediately or queues the object, depending on scheduler mode.
                    DoOnPropertyChange("Value");
                }
            }

            public override void ReCalcStringValue()
            {
                RecalcCount++;
                // The "V:" prefix lets asserts tell the built text from the raw value, e.g. Value
                // "3" gives StringValue "V:3".
                StringValue = "V:" + fValue;
            }
        }

        /// <summary>Объект, чей расчёт строки всегда бросает исключение.</summary>
        private class ThrowingObject : SaveObject
        {
            public void Touch()
            {
                // Raises a change only so the object gets queued; it holds no data.
                DoOnPropertyChange("Touch");
            }

            public override void ReCalcStringValue()
            {
                throw new InvalidOperationException("Тестовое исключение пересборки");
            }
        }

        [TestMethod]
        public void SyncMode_RecalcRunsImmediately_OnEveryChange()
        {
            var obj = new CountingObject();
            int start = obj.RecalcCount;

            obj.Value = "1";
            obj.Value = "2";
            obj.Value = "3";

            // Three changes, three recalcs: start + 3.
            Assert.AreEqual(start + 3, obj.RecalcCount, "В синхронном режиме пересборка на каждое изменение");
            Assert.AreEqual("V:3", obj.StringValue);
        }

        [TestMethod]
        public void DeferredMode_CoalescesRecalcs_IntoSingleFlush()
        {
            var posted = new List<Action>();
            StringValueRecalcScheduler.Install(posted.Add);
            var obj = new CountingObject();
            int start = obj.RecalcCount;

            obj.Value = "1";
            obj.Value = "2";
            obj.Value = "3";

            Assert.AreEqual(start, obj.RecalcCount, "До Flush пересборок быть не должно");
            // Three changes queue the object once and post exactly one flush, which the dispatcher
            // only stores.
            Assert.AreEqual(1, posted.Count, "Должен быть запланирован ровно один Flush");

            for (int i = 0; i < posted.Count; i++)
                posted[i]();

            Assert.AreEqual(start + 1, obj.RecalcCount, "Три изменения должны схлопнуться в одну пересборку");
            Assert.AreEqual("V:3", obj.StringValue);
        }

        [TestMethod]
        public void DeferredMode_LazyRead_ReturnsFreshValue_BeforeFlush()
        {
            var posted = new List<Action>();
            StringValueRecalcScheduler.Install(posted.Add);
            var obj = new CountingObject();
            int start = obj.RecalcCount;

            obj.Value = "актуальное";

            // Чтение до Flush обязано немедленно досчитать объект.
            Assert.AreEqual("V:актуальное", obj.StringValue, "Чтение до Flush обязано вернуть свежее значение");
            // The read recalculated exactly once.
            Assert.AreEqual(start + 1, obj.RecalcCount);

            // Фоновый Flush, дошедший позже, не должен выполнять лишнюю пересборку.
            for (int i = 0; i < posted.Count; i++)
                posted[i]();
            // The read already brought the object up to date, so the late flush must skip it and
            // the count stays start + 1.
            Assert.AreEqual(start + 1, obj.RecalcCount, "Flush не должен дублировать ленивую пересборку");
        }

        [TestMethod]
        public void BatchMode_CoalescesRecalcs_AndFlushesOnDispose()
        {
            var obj = new CountingObject();
            int start = obj.RecalcCount;

            using (StringValueRecalcScheduler.BeginBatch())
            {
                obj.Value = "1";
                obj.Value = "2";
                Assert.AreEqual(start, obj.RecalcCount, "Внутри батча пересборок быть не должно");
            }

            // Two changes inside the batch yield one recalc with the last value, "V:2".
            Assert.AreEqual(start + 1, obj.RecalcCount, "По выходу из батча — ровно одна пересборка");
            Assert.AreEqual("V:2", obj.StringValue);
        }

        [TestMethod]
        public void NestedBatch_FlushesOnlyOnOutermostDispose()
        {
            var obj = new CountingObject();
            int start = obj.RecalcCount;

            using (StringValueRecalcScheduler.BeginBatch())
            {
                obj.Value = "1";
                // Disposing the inner scope only leaves one nesting level; recalcs stay queued
                // until the outer using ends.
                using (StringValueRecalcScheduler.BeginBatch())
                {
                    obj.Value = "2";
                }
                Assert.AreEqual(start, obj.RecalcCount, "Внутренний батч не должен запускать пересборку");
            }

            Assert.AreEqual(start + 1, obj.RecalcCount);
        }

        [TestMethod]
        public void Flush_SurvivesRecalcException_AndProcessesOtherObjects()
        {
            var good = new CountingObject();
            var bad = new ThrowingObject();
            int start = good.RecalcCount;

            // bad is queued before good; the flush on dispose must catch bad's exception and still
            // recalc good, and the exception must not escape the using block or the assert below
            // would not run.
            using (StringValueRecalcScheduler.BeginBatch())
            {
                bad.Touch();
                good.Value = "1";
            }

            Assert.AreEqual(start + 1, good.RecalcCount,
                "Исключение в пересборке одного объекта не должно мешать остальным");
        }

        [TestMethod]
        public void Uninstall_FlushesPendingRecalcs()
        {
            // The dispatcher discards the flush, so nothing recalcs until Uninstall.
            StringValueRecalcScheduler.Install(_ => { });
            var obj = new CountingObject();
            int start = obj.RecalcCount;

            obj.Value = "1";
            Assert.AreEqual(start, obj.RecalcCount);

            StringValueRecalcScheduler.Uninstall();
            Assert.AreEqual(start + 1, obj.RecalcCount, "Uninstall обязан досчитать накопленное");
        }
    }
}
