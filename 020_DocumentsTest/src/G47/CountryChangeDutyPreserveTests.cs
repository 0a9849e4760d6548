/*
 * Loads a saved customs document from the test documents folder and recalculates one goods item
 * through the G47 orchestrator after setting the item's one-shot flag to keep its selected duty.
 * It then checks two things: the same duty object is still selected, and the flag is cleared.
 * ResolveDocumentPath finds the file by searching upward from the test's base directory.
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
    public class CountryChangeDutyPreserveTests : BaseDbTest
    {
        /// <summary>
        /// Одноразовый флаг <see cref="GTDGoody.PreserveSelectedDutyOnce"/>:
        /// пересчёт через <c>G47RecalcOrchestrator.RecalcAsync</c> сохраняет выбранную
        /// пошлину товара, а флаг после пересчёта гаснет.
        /// </summary>
        [TestMethod]
        public void PreserveSelectedDutyOnce_KeepsDuty_AndIsConsumed()
        {
            var calcDate = new DateTime(2025, 12, 31);
            string path = ResolveDocumentPath(Path.Combine("G47", "S148700000001.xd3"));
            var gtd = new GTD(null, null);
            gtd.LoadFromFile(path);

            // The date and auto-calculation edits sit between IsLoaded false and true, the same
            // bracketing the tests use whenever they change document or goods fields.
            gtd.IsLoaded = false;
            gtd.DateCalculate = calcDate.Date;
            if (gtd.gA != null) gtd.gA.Date = calcDate.Date;
            gtd.AutoCalcG47 = true;
            gtd.IsLoaded = true;

            // Total rows are skipped; only an item that already has a selected duty can show
            // whether that duty survives the recalculation.
            var goody = gtd.Goodys.FirstOrDefault(g => !g.IsTotalGoody && g.SelectedDuty != null);
            if (goody == null)
            {
                // Assert.Inconclusive throws, so the lines below never run with a null goody.
                Assert.Inconclusive(
                    "В документе нет товара с выбранной пошлиной — сценарий не построить.");
            }

            var dutyBefore = goody.SelectedDuty;

            goody.PreserveSelectedDutyOnce = true;
            // GetAwaiter().GetResult() blocks until the async recalculation finishes and rethrows
            // its exception directly rather than wrapped in an AggregateException.
            G47RecalcOrchestrator.Instance.RecalcAsync(
                new[] { goody }, skipSlowOperations: true).GetAwaiter().GetResult();

            // AreSame compares references, so a freshly reselected duty with equal values would
            // still fail this check.
            Assert.AreSame(dutyBefore, goody.SelectedDuty,
                "Смена страны не должна переизбирать пошлину — сохранённая ставка должна " +
                "остаться прежней.");
            Assert.IsFalse(goody.PreserveSelectedDutyOnce,
                "Флаг одноразовый — после пересчёта должен погаснуть.");
        }

        private static string ResolveDocumentPath(string relativePath)
        {
            // Each directory from the base directory up to the root is checked for
            // SectorTS/Addons/TestDocuments/relativePath, and the first existing file wins.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null)
            {
                var candidate = Path.Combine(
                    dir.FullName, "SectorTS", "Addons", "TestDocuments", relativePath);
                if (File.Exists(candidate)) return candidate;
                // At the file-system root Parent is null, which ends the loop and leads to
                // Assert.Fail.
                dir = dir.Parent;
            }

            Assert.Fail("Не найден тестовый документ: " + relativePath);
            return string.Empty;
        }
    }
}
