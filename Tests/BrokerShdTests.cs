using System;
using System.IO;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Service.G47Recalc.Shadow;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// Теневой пересчёт гр.47 без расчёта (он требует окон): очередь заданий, снимок и сравнение, обезличивание.
    /// </summary>
    [TestClass]
    public class BrokerShdTests
    {
        private string fPrevious;

        [TestInitialize]
        public void Init()
        {
            fPrevious = G47ShadowPaths.Root;
            G47ShadowPaths.Root = Path.Combine(Path.GetTempPath(), "g47shadow-tests", Guid.NewGuid().ToString("N"));
        }

        [TestCleanup]
        public void Cleanup()
        {
            try { Directory.Delete(G47ShadowPaths.Root, true); } catch { }
            G47ShadowPaths.Root = fPrevious;
        }

        private static G47ShadowJob Enqueue(DateTime captured, DateTime? notBefore, string dt)
        {
            var job = new G47ShadowJob { JobId = Guid.NewGuid(), CapturedAt = captured, NotBefore = notBefore, DocKind = "GTD" };
            G47ShadowQueue.Enqueue(job, path => File.WriteAllText(path, "<g1/>"), dt == null ? null : (Action<string>)(path => File.WriteAllText(path, dt)),
                new G47DocJournal { DocId = job.DocId }, new DbProperty[0]);
            return job;
        }

        [TestMethod]
        public void QueueGivesTheEarliestDueJobOnceWithItsFiles()
        {
            DateTime now = DateTime.Now;
            G47ShadowJob later = Enqueue(now.AddMinutes(-3), now.AddHours(1), null);
            G47ShadowJob first = Enqueue(now.AddMinutes(-2), null, "<dt/>");
            G47ShadowJob second = Enqueue(now.AddMinutes(-1), null, null);

            G47ShadowQueuedJob taken = G47ShadowQueue.TryTake(now);
            Assert.AreEqual(first.JobId, taken.Job.JobId);
            Assert.AreEqual(1, taken.Job.Attempts);
            Assert.AreEqual("<dt/>", File.ReadAllText(taken.DtXmlFile));
            Assert.AreEqual(second.JobId, G47ShadowQueue.TryTake(now).Job.JobId);
            Assert.IsNull(G47ShadowQueue.TryTake(now), "задание до срока не берётся");
            Assert.AreEqual(later.JobId, G47ShadowQueue.TryTake(now.AddHours(2)).Job.JobId);
        }

        private static GTD Declaration(decimal amount)
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            foreach (int n in new[] { 1, 2 })
            {
                var goody = new GTDGoody(gtd) { ID = Guid.NewGuid(), g45 = 100m };
                goody.g47.List.Add(new G47Item { PaymentModeCode = "1010", PaymentAmount = 5m });
                goody.g47.List.Add(new G47Item { PaymentModeCode = "5010", PaymentAmount = n == 2 ? amount : 12m });
                gtd.Goodys.Add(goody);
            }
            return gtd;
        }

        [TestMethod]
        public void SavedDocumentComparesByGoodsLinesAndFields()
        {
            GTD source = Declaration(12.00m);
            source.BuildXmlProperties();
            GTD loaded = G47ShadowDocumentLoader.LoadGtd(new GTD(), source.TempFileSave, Guid.NewGuid());
            G47SnapshotCompare same = G47ShadowComparer.Compare(G47DocSnapshot.Take(Declaration(12m), false), G47DocSnapshot.Take(loaded, false));
            Assert.IsTrue(same.IsMatch, "12 и 12.00 - одно значение");
            Assert.AreEqual(2, same.GoodsMatched);

            GTD changed = Declaration(13m);
            changed.Goodys[0].g47.List.Add(new G47Item { PaymentModeCode = "1010", PaymentAmount = 1m });
            G47SnapshotCompare diff = G47ShadowComparer.Compare(G47DocSnapshot.Take(loaded, false), G47DocSnapshot.Take(changed, false));
            Assert.IsFalse(diff.IsMatch);
            Assert.AreEqual(0, diff.GoodsMatched);
            CollectionAssert.AreEqual(new[] { "1010#2 Extra", "5010#1 Changed Сумма 12 13" }, diff.AllDiffs()
                .SelectMany(d => d.Lines.Select(l => l.Key + " " + l.Kind + string.Concat(l.Fields.Select(f => " " + f.Field + " " + f.Old + " " + f.New)))).ToArray());
        }

        [TestMethod]
        public void AnonymizerReplacesParticipantValuesEverywhereAndKeepsAmounts()
        {
            var anonymizer = new G47DocumentAnonymizer();
            string xml = anonymizer.AnonymizeFragment("<g8><OrganizationName>ТОО Ромашка</OrganizationName><BIN>123456789012</BIN><Code>12</Code></g8>"
                + "<g30><Name>ТОО Ромашка</Name></g30><Goodys><Item><g45>1000</g45><g44><Item><DocumentNum>12</DocumentNum></Item></g44></Item></Goodys>");
            StringAssert.DoesNotMatch(xml, new System.Text.RegularExpressions.Regex("Ромашка|123456789012|<DocumentNum>12<"));
            StringAssert.Contains(xml, "<g45>1000</g45>");
            StringAssert.Contains(xml, "<Code>12</Code>");
            Assert.AreEqual(3, anonymizer.ReplacedValues.Count);
        }

        [TestMethod]
        public void ResetChangedForgetsEarlierChanges()
        {
            string previous = AppData.Properties.TDProperty.MPP_stationDef;
            AppData.Properties.TDProperty.MPP_stationDef = "Достык";
            PropertiesData.ResetChanged();
            AppData.Properties.TDProperty.MPP_stationDef = "Хоргос";
            Assert.AreEqual(1, PropertiesData.Changed.Count());
            PropertiesData.ResetChanged();
            Assert.AreEqual(0, PropertiesData.Changed.Count());
            AppData.Properties.TDProperty.MPP_stationDef = previous;
        }
    }
}
