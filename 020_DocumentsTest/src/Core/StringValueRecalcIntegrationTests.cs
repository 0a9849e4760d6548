/*
 * Integration tests on an R2 declaration check that the goods item's column 31 text stays current
 * under the recalc scheduler: after a batch import of goods-part rows, when read before a deferred
 * flush that never runs, and after running posted flushes that pull in column 40 rows. Two more
 * tests pin El_G31_11_List: it keeps only column 40 rows with a description and IsCalculatable,
 * and numbers each by its 1-based position in g40.List. The test methods share no instance state;
 * each builds its own document with CreateR2Gtd.
 */
using System.Collections.Generic;
using BrokerDataClasses;
using BrokerDataClasses.R2.ElAuxiliaryModels;
using Core;
using Sector.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.Core
{
    /// <summary>
    /// Сквозные проверки: пакетная и отложенная пересборка строкового значения графы 31,
    /// агрегация графы 40 и нумерация 31.11 по исходным позициям.
    /// </summary>
    [TestClass]
    public class StringValueRecalcIntegrationTests : BaseDbTest
    {
        [TestCleanup]
        public void Cleanup()
        {
            // The scheduler is static and shared by all tests, so deferred mode set by Install
            // must be reset here; the scheduler tests show Uninstall also flushes anything still
            // queued.
            StringValueRecalcScheduler.Uninstall();
        }

        /// <summary>Документ уровня R2.</summary>
        private static GTD CreateR2Gtd()
        {
            GTD gtd = new GTD(null, null) { Resolution = 2 };
            // The regime code is changed between BeginLoad and EndLoad on the regime object.
            gtd.Regime.BeginLoad();
            gtd.Regime.RegimeCode = "40";
            gtd.Regime.EndLoad();
            // A fresh GTD is expected to hold one goods item at index 0; every test works only on
            // it.
            GTDGoody goody = gtd.Goodys[0];
            goody.g37.G37_2 = "77";
            goody.g31.GoodsGroupDescription.GoodsDescription = "ТЕСТОВЫЙ ТОВАР";
            return gtd;
        }

        [TestMethod]
        public void G31Text_IsUpToDate_AfterBatchImportOfGoodsPart()
        {
            GTDGoody goody = CreateR2Gtd().Goodys[0];

            // Inside the batch each Add only queues recalculation; disposing the batch at the
            // closing brace runs one flush, so the text read afterwards must already hold all 20
            // rows.
            using (StringValueRecalcScheduler.BeginBatch())
            {
                for (int i = 0; i < 20; i++)
                {
                    goody.g31.GoodsGroupDescription.List.Add(new GoodsGroupInformation(goody)
                    {
                        GoodsName = "ТОВАР " + i
                    });
                }
            }

            // The null coalescing keeps Contains from throwing on a null StringValue. Checking
            // rows 0 and 19 covers both ends of the loop range.
            string text = goody.g31.StringValue ?? "";
            Assert.IsTrue(text.Contains("ТОВАР 0") && text.Contains("ТОВАР 19"),
                "После выхода из батча текст гр.31 должен содержать все строки товарной части");
        }

        [TestMethod]
        public void G31Text_IsUpToDate_WhenReadBeforeDeferredFlush()
        {
            // The dispatcher drops the posted flush, so the new row can only reach the text
            // through the lazy recalculation done when StringValue is read.
            StringValueRecalcScheduler.Install(_ => { }); // Flush никогда не сработает
            GTDGoody goody = CreateR2Gtd().Goodys[0];

            goody.g31.GoodsGroupDescription.List.Add(new GoodsGroupInformation(goody)
            {
                GoodsName = "ЛЕНИВОЕ ЧТЕНИЕ"
            });

            // Чтение StringValue наследует ленивый досчёт: вкладка/грид не увидят устаревший текст.
            Assert.IsTrue((goody.g31.StringValue ?? "").Contains("ЛЕНИВОЕ ЧТЕНИЕ"),
                "Чтение StringValue до Flush должно возвращать свежий текст гр.31");
        }

        [TestMethod]
        public void G31Text_IncludesG40Stz_AfterDeferredFlush()
        {
            // Flush actions are collected rather than run, so the test decides when the deferred
            // recalculation happens.
            var posted = new List<System.Action>();
            StringValueRecalcScheduler.Install(posted.Add);
            GTDGoody goody = CreateR2Gtd().Goodys[0];

            // A row with a description and IsCalculatable is the kind El_G31_11_List keeps, so its
            // text should reach column 31 after the flush.
            goody.g40.List.Add(new DocG40(goody)
            {
                CodeCustom = "55555",
                DocNumber = "123456",
                GoodDecscription = "СТРОКА СТЗ",
                IsCalculatable = true
            });

            // Index loop, not foreach: an action may post more, and adding during foreach would
            // throw; re-reading Count also runs the added ones.
            for (int i = 0; i < posted.Count; i++)
                posted[i]();

            Assert.IsTrue((goody.g31.StringValue ?? "").Contains("СТРОКА СТЗ"),
                "После Flush текст гр.31 должен содержать блок 31.11 из гр.40");
        }

        [TestMethod]
        public void El_G31_11_List_Numbering_MatchesSourcePositions()
        {
            GTDGoody goody = CreateR2Gtd().Goodys[0];
            // Rows sit at positions 1, 2, 3 of g40.List; with the middle one dropped the expected
            // RowNum values are 1 and 3, not 1 and 2.
            goody.g40.List.Add(new DocG40(goody) { GoodDecscription = "ПЕРВЫЙ", IsCalculatable = true });
            goody.g40.List.Add(new DocG40(goody) { GoodDecscription = "", IsCalculatable = true }); // пропускается
            goody.g40.List.Add(new DocG40(goody) { GoodDecscription = "ТРЕТИЙ", IsCalculatable = true });

            var list = goody.g40.El_G31_11_List;

            Assert.AreEqual(2, list.Count, "Строки без описания не должны попадать в список");
            Assert.AreEqual(1, list[0].RowNum);
            Assert.AreEqual("ПЕРВЫЙ", list[0].DocG40.GoodDecscription);
            Assert.AreEqual(3, list[1].RowNum, "Номер должен соответствовать позиции в исходном списке");
            Assert.AreEqual("ТРЕТИЙ", list[1].DocG40.GoodDecscription);
        }

        [TestMethod]
        public void El_G31_11_List_Skips_Rows_Without_IsCalculatable_Keeping_G40_Numbering()
        {
            GTDGoody goody = CreateR2Gtd().Goodys[0];
            // Первая запись без отметки «Рассчитывать платеж в графе 47» —
            // обычная строка СТЗ, на платежный блок графы 31 не влияет.
            goody.g40.List.Add(new DocG40(goody) { GoodDecscription = "БЕЗ ОТМЕТКИ" });
            // This row is at position 2; with the first filtered out, RowNum 2 shows numbering
            // keeps the column 40 index rather than counting kept rows.
            goody.g40.List.Add(new DocG40(goody) { GoodDecscription = "С ОТМЕТКОЙ", IsCalculatable = true });

            var list = goody.g40.El_G31_11_List;

            Assert.AreEqual(1, list.Count, "Строка без отметки «Рассчитывать платеж в графе 47» не должна попадать в 31.11");
            Assert.AreEqual(2, list[0].RowNum, "Номер должен соответствовать позиции в гр.40");
            Assert.AreEqual("С ОТМЕТКОЙ", list[0].DocG40.GoodDecscription);

            // StringValueSTZ must apply the same IsCalculatable filter as El_G31_11_List.
            string strSTZ = goody.g40.StringValueSTZ ?? "";
            StringAssert.Contains(strSTZ, "С ОТМЕТКОЙ");
            Assert.IsFalse(strSTZ.Contains("БЕЗ ОТМЕТКИ"),
                "Текст 31.11 в гр.31 не должен содержать строку без отметки");
        }
    }
}
