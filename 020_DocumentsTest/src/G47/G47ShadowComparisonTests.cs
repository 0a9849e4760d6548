/*
 * Checks that the old and new G47 recalculation give the same result for a document. Each test
 * builds a G47ShadowJob, puts it through G47ShadowQueue with callbacks that write the document XML
 * and an optional accompanying DT XML, and takes it straight back. It then runs
 * G47ShadowComparison on the dispatcher and asserts the outcome. The shadow root, the routing flag
 * and the UIService delegates are static, so each test saves them on init and puts them back on
 * cleanup. Package tests feed the same queue from zip archives, and one test checks that
 * anonymization removes participant values without changing the old calculation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Broker.Services;
using BrokerDataClasses;
using BrokerDataClasses.Service.G47Recalc;
using BrokerDataClasses.Service.G47Recalc.Shadow;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G47
{
    /// <summary>
    /// Теневой пересчёт G47: документ считается старым и новым механизмом, результаты обоих сравниваются.
    /// </summary>
    [TestClass]
    [DeploymentItem(@"TestDocuments\G47", @"TestDocuments\G47")]
    [DeploymentItem(@"TestDocuments\TST-85", @"TestDocuments\TST-85")]
    [DeploymentItem(@"TestDocuments\G47Shadow", @"TestDocuments\G47Shadow")]
    public class G47ShadowComparisonTests : BaseDbTest
    {
        /// <summary>
        /// A fresh directory for each test, named by a Guid in "N" format, so files from repeated
        /// or parallel runs never collide; cleanup deletes it.
        /// </summary>
        private string _root;

        /// <summary>
        /// Holds the process-wide values taken before the test so that cleanup can restore them
        /// after the comparison has changed them.
        /// </summary>
        private string _previousRoot;
        private bool _previousMechanism;
        private SelectRates _selectRates;
        private IsNeedLoadRatesFromDB _loadRates;
        private NeedClearPayments _clearPayments;

        [TestInitialize]
        public void InitShadow()
        {
            // The old root is read before the new one is assigned; taking it afterwards would make
            // cleanup restore the temporary path.
            _previousRoot = G47ShadowPaths.Root;
            _root = Path.Combine(Path.GetTempPath(), "g47shadow-doctests", Guid.NewGuid().ToString("N"));
            G47ShadowPaths.Root = _root;
            _previousMechanism = G47RecalcRouting.UseNewMechanism;
            _selectRates = UIService.SelectRatesDelegate;
            _loadRates = UIService.IsNeedLoadRatesFromDBDelegate;
            _clearPayments = UIService.NeedClearPaymentsDelegate;
        }

        [TestCleanup]
        public void CleanupShadow()
        {
            G47ShadowPaths.Root = _previousRoot;
            G47RecalcRouting.UseNewMechanism = _previousMechanism;
            UIService.SelectRatesDelegate = _selectRates;
            UIService.IsNeedLoadRatesFromDBDelegate = _loadRates;
            UIService.NeedClearPaymentsDelegate = _clearPayments;
            // These three delegates are not saved in init but reset to null, so a value set before
            // the test does not survive it.
            UIService.ChooseRateDelegate = null;
            UIService.MassAntiDumpDelegate = null;
            UIService.RateConflictsDelegate = null;
            // The delete is recursive, and any failure, such as a directory that was never
            // created, is swallowed so cleanup itself never fails the test.
            try { Directory.Delete(_root, true); } catch { }
        }

        [TestMethod, TestCategory("G47")]
        public void Gtd_ShadowComparison_Matches()
        {
            var gtd = new GTD();
            gtd.LoadFromFile(Path.Combine(fDocPath, "G47", "S148700000001.xd3"));

            // A GTD without an ID gets a new Guid so the job has a real DocId; Guid.Empty as the
            // DT id and a null DT XML mean no accompanying DT file is written.
            var result = Run(Queue("GTD", gtd.ID == Guid.Empty ? Guid.NewGuid() : gtd.ID, Guid.Empty,
                gtd.Goodys.Count, ToFragment(gtd), null));

            AssertMatched(result);

            // Каждая суточная строка — режим A по одному документу.
            Assert.IsTrue(result.Daily.All(r => r.Mode == "A" && r.Docs == 1));
            // Total rows are excluded, so 5 goods of which one is a total row must add up to 4
            // goods across the daily rows.
            Assert.AreEqual(gtd.Goodys.Count(g => !g.IsTotalGoody), result.Daily.Sum(r => r.Goods));
        }

        #region Документы с сопроводительным документом

        /// <summary>Режим B по журналу кнопки пересчёта.</summary>
        [TestMethod, TestCategory("G47")]
        public void Gtd_ModeB_RequestRates_Matches()
        {
            var gtd = new GTD();
            gtd.LoadFromFile(Path.Combine(fDocPath, "G47", "S148700000001.xd3"));

            var docId = Guid.NewGuid();
            // A journal with one main-button trigger covering all goods replaces the default empty
            // journal that Queue would build, and the test then expects mode B rows.
            var journal = new G47DocJournal
            {
                DocId = docId,
                DocKind = "GTD",
                Triggers = { new RecalcTriggerRecord
                {
                    At = DateTime.Now, Path = "ButtonRecalc.GTD",
                    Kind = RecalcKind.BtnMain, AllGoods = true
                } }
            };
            var result = Run(Queue("GTD", docId, Guid.Empty, gtd.Goodys.Count, ToFragment(gtd), null,
                journal));

            AssertMatched(result);

            var rows = result.Daily.Where(r => r.Mode == "B").ToList();
            Assert.IsTrue(rows.Count > 0, "режим B не выполнялся");
            // Every non-total goods item must appear as matched in the mode B rows.
            Assert.AreEqual(gtd.Goodys.Count(g => !g.IsTotalGoody), rows.Sum(r => r.GoodsMatched));
        }

        /// <summary>КТС вместе со своей ДТ.</summary>
        [TestMethod, TestCategory("G47")]
        public void Kts_ShadowComparison_Matches()
        {
            // The KTS's own XMLProperties serve as the document XML after BuilXmlProperties, and
            // its DT is serialized separately as the accompanying file.
            var kts = KtsNewVsOldRecalcDiffTests.LoadKts(Path.Combine(fDocPath, "TST-85", "HasKTS.xd3"));
            kts.BuilXmlProperties();
            var ktsId = Guid.NewGuid();

            AssertMatched(Run(Queue("KTS", Guid.NewGuid(), ktsId, kts.Goodys.Count, kts.XMLProperties,
                ToFragment(kts.DT))));
        }

        /// <summary>КДТ (или КДТ КТС) вместе со своей ДТ.</summary>
        [TestMethod, TestCategory("G47")]
        public void Kdt_ShadowComparison_Matches()
        {
            var path = Path.Combine(fDocPath, "TST-85", "HasKDT.xd3");

            // The same file is read twice: once as the DT, and once through FileService, which
            // extracts the correction document and links it to that DT.
            var dt = new GTD();
            dt.LoadFromFile(path);

            var fileService = new FileService();
            fileService.LoadFile(path);
            Assert.IsTrue(fileService.HasKDT, "в файле нет КДТ");

            GTD document;
            string kind;
            // For a KDT KTS the DT is also assigned directly, and the kind string passed to the
            // job differs from the plain KDT branch.
            if (fileService.IsKDTKTS)
            {
                var kdtKts = fileService.GetKDTKTS();
                fileService.SetReferencesKDTKTS(kdtKts, dt);
                kdtKts.DT = dt;
                document = kdtKts;
                kind = "KDTKTS";
            }
            else
            {
                var kdt = fileService.GetKDT();
                fileService.SetReferencesKDT(kdt, dt);
                document = kdt;
                kind = "KDT";
            }

            AssertMatched(Run(Queue(kind, Guid.NewGuid(), Guid.NewGuid(), document.Goodys.Count,
                ToFragment(document), ToFragment(dt))));
        }

        #endregion

        #region Пакеты документа из базы (сверка с запуска)

        [TestMethod, TestCategory("G47")]
        public void Package_ComboDutyClearedG45_ModeB_MatchesOld()
        {
            var result = RunPackage("ComboDutyClearedG45");
            AssertMatched(result);
            // Requires at least one goods item matched in mode B, so a run in which mode B was
            // skipped does not pass silently.
            Assert.IsTrue(result.Daily.Where(r => r.Mode == "B").Sum(r => r.GoodsMatched) > 0, "режим B не выполнялся");
        }

        [TestMethod, TestCategory("G47")]
        public void Package_TemporaryImportCompletionPeni_MatchesOld()
        {
            var result = RunPackage("TemporaryImportCompletionPeni");
            AssertMatched(result);
            Assert.IsTrue(result.Daily.Where(r => r.Mode == "A").Sum(r => r.GoodsMatched) > 0, "режим A не выполнялся");
        }

        [TestMethod, TestCategory("G47")]
        public void Package_TemporaryImportCompletion5063_ModeB_MatchesOld()
        {
            var result = RunPackage("TemporaryImportCompletion5063");
            AssertMatched(result);
            Assert.IsTrue(result.Daily.Where(r => r.Mode == "B").Sum(r => r.GoodsMatched) > 0, "режим B не выполнялся");
        }

        [TestMethod, TestCategory("G47")]
        public void Package_EmptyChosenExciseAddCode_ModeB_MatchesOld()
        {
            var result = RunPackage("EmptyChosenExciseAddCode");
            AssertMatched(result);
            Assert.IsTrue(result.Daily.Where(r => r.Mode == "B").Sum(r => r.GoodsMatched) > 0, "режим B не выполнялся");
        }

        [TestMethod, TestCategory("G47")]
        public void Package_DuplicateCurrencyRate_MatchesOld()
        {
            var result = RunPackage("DuplicateCurrencyRate");
            AssertMatched(result);
            Assert.IsTrue(result.Daily.Where(r => r.Mode == "A").Sum(r => r.GoodsMatched) > 0, "режим A не выполнялся");
        }

        #endregion

        #region Обезличивание документа

        /// <summary>
        /// Обезличивание не оставляет значений участников и не меняет результат старого расчёта.
        /// </summary>
        [TestMethod, TestCategory("G47")]
        public void Anonymized_OldResultUnchanged()
        {
            // Wraps the fragment in a single Root element so that the /Root/... XPath queries have
            // one document element; a leading byte-order mark character is trimmed so it does not
            // end up inside the text.
            XmlDocument Parse(string fragment)
            {
                var doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml("<Root>" + fragment.TrimStart('\uFEFF') + "</Root>");
                return doc;
            }

            var gtd = new GTD();
            gtd.LoadFromFile(Path.Combine(fDocPath, "G47", "S148700000001.xd3"));
            var original = ToFragment(gtd);

            var anonymizer = new G47DocumentAnonymizer();
            var anonymized = anonymizer.AnonymizeFragment(original);
            Assert.IsTrue(anonymizer.ReplacedValues.Count > 0, "обезличивание ничего не заменило");

            // Каждое значение длиннее трёх символов из исходного XML ищется в обезличенном: совпадений
            // не должно остаться.
            string[] participantLeaves = { "OrganizationName", "City", "StreetHouse", "StringValue",
                "FillerSurname", "FillerName", "FillerMiddleName", "ContactPhonesStr", "BIN", "IIN", "RNN" };
            // Each participant block is crossed with each leaf name, for example /Root/g2//BIN,
            // which gives 5 × 11 paths, plus seven goods and header paths.
            var participantPaths = new[] { "g2", "g8", "g9", "g14", "g50_g54" }.SelectMany(p =>
                participantLeaves.Select(l => $"/Root/{p}//{l}"))
                .Concat(new[] { "/Root/Goodys/Item/g31//GoodsDescription", "/Root/Goodys/Item/g31//GoodsName",
                    "/Root/Goodys/Item/g31//Manufacturer", "/Root/Goodys/Item/g44//DocumentNum",
                    "/Root/Comment", "/Root/consignee", "/Root/forwarder" });

            var source = Parse(original);
            var values = new HashSet<string>(StringComparer.Ordinal);
            // Only trimmed values longer than three characters are collected, so short values such
            // as two- or three-letter codes are not checked.
            foreach (var path in participantPaths)
                foreach (XmlNode node in source.SelectNodes(path))
                    if (node.InnerText.Trim().Length > 3)
                        values.Add(node.InnerText.Trim());
            Assert.IsTrue(values.Count > 0, "в исходном XML не найдено значений для проверки");

            // Collects every trimmed text node of the anonymized XML; a value counts as left only
            // when it equals a whole text node, ordinal comparison.
            var left = new HashSet<string>(Parse(anonymized).SelectNodes("//text()").Cast<XmlNode>().Select(n => n.Value.Trim()),
                StringComparer.Ordinal);
            var survived = values.Where(left.Contains).ToList();
            Assert.AreEqual(0, survived.Count, "осталось: " + string.Join("; ", survived));

            G47DocSnapshot before = null, after = null;
            // Both old recalculations run on the dispatcher with the new mechanism switched off;
            // cleanup restores the routing flag.
            NewMechanismRuntimeTests.RunOnDispatcher(() =>
            {
                G47RecalcRouting.UseNewMechanism = false;
                before = RecalcOld(original);
                after = RecalcOld(anonymized);
                return Task.CompletedTask;
            });

            // The snapshot before anonymization is compared with the one after, and any
            // differences are listed per goods item in the failure message.
            var compare = G47ShadowComparer.Compare(before, after);
            Assert.IsTrue(compare.IsMatch, "обезличивание изменило расчёт: " +
                string.Join("; ", compare.AllDiffs().SelectMany(Describe)));
        }

        /// <summary>
        /// Writes the fragment with a BOM to a new file under the root, loads it into a new GTD,
        /// recalculates G47 and takes a snapshot; CreateDirectory is needed because nothing else
        /// creates the root first.
        /// </summary>
        private G47DocSnapshot RecalcOld(string fragment)
        {
            string file = Path.Combine(_root, Guid.NewGuid().ToString("N") + ".xml");
            Directory.CreateDirectory(_root);
            File.WriteAllText(file, fragment, new UTF8Encoding(true));
            var gtd = G47ShadowDocumentLoader.LoadGtd(new GTD(), file, Guid.NewGuid());
            gtd.ReCalcG47();
            return G47DocSnapshot.Take(gtd, false);
        }

        #endregion

        #region Общие помощники

        /// <summary>
        /// Reads the text stored at TempFileSave after BuildXmlProperties, so the result depends on
        /// that call leaving the serialized document there.
        /// </summary>
        private static string ToFragment(GTD gtd)
        {
            gtd.BuildXmlProperties();
            return File.ReadAllText(gtd.TempFileSave, Encoding.UTF8);
        }

        /// <summary>
        /// Собирает и кладёт задание в очередь, затем забирает его оттуда. <paramref name="dtXml"/> нужен
        /// КДТ/КТС: это их ДТ.
        /// </summary>
        private G47ShadowQueuedJob Queue(string kind, Guid docId, Guid dtId, int goods, string xml, string dtXml,
            G47DocJournal journal = null)
        {
            // ModeB is set on every job built here, so the comparison may run mode B as well as
            // mode A.
            var job = new G47ShadowJob
            {
                JobId = Guid.NewGuid(), CapturedAt = DateTime.Now, DocKind = kind, DocId = docId, DtId = dtId,
                Goods = goods, ModeB = true
            };
            // The queue receives writer callbacks rather than paths and chooses where the files
            // go; writeDt stays null when there is no DT.
            Action<string> writeXml = path => File.WriteAllText(path, xml, new UTF8Encoding(true));
            Action<string> writeDt = dtXml == null ? (Action<string>)null
                : path => File.WriteAllText(path, dtXml, new UTF8Encoding(true));
            // Without a journal, one holding only the id and kind is queued, and the current
            // settings snapshot travels with the job.
            G47ShadowQueue.Enqueue(job, writeXml, writeDt,
                journal ?? new G47DocJournal { DocId = docId, DocKind = kind }, PropertiesData.Snapshot());
            // Takes the just-queued job back at the current time and hands it to the caller to
            // run.
            return G47ShadowQueue.TryTake(DateTime.Now);
        }

        /// <summary>Задание из пакета сверки с запуска: документ, сопроводительный файл, журнал и настройки извлекаются во временный каталог.</summary>
        private G47ShadowResult RunPackage(string name)
        {
            string package = Path.Combine(_root, "package-" + name);
            ZipFile.ExtractToDirectory(ResolvePackage(name), package);
            // The stored job has its id, capture time and attempt count reset, NotBefore and
            // TakenAt cleared so it can be taken at once, and DtXmlFile cleared because dt.xml is
            // supplied through the callback.
            var job = G47ShadowJson.Read<G47ShadowJob>(Path.Combine(package, "job.json"));
            job.JobId = Guid.NewGuid();
            job.CapturedAt = DateTime.Now;
            job.NotBefore = null;
            job.TakenAt = null;
            job.Attempts = 0;
            job.DtXmlFile = null;
            string dt = Path.Combine(package, "dt.xml");
            // doc.xml is always copied; dt.xml is only copied when the archive contains it.
            G47ShadowQueue.Enqueue(job, path => File.Copy(Path.Combine(package, "doc.xml"), path),
                File.Exists(dt) ? (Action<string>)(path => File.Copy(dt, path)) : null,
                G47ShadowJson.Read<G47DocJournal>(Path.Combine(package, "journal.json")),
                G47ShadowJson.Read<DbProperty[]>(Path.Combine(package, "settings.json")));

            // The package's settings.json is queued with the job, so settings are snapshotted here
            // and reapplied in finally, with the changed flag cleared, even when the run throws.
            DbProperty[] before = PropertiesData.Snapshot();
            try
            {
                return Run(G47ShadowQueue.TryTake(DateTime.Now));
            }
            finally
            {
                PropertiesData.ApplyProperties(before, false);
                PropertiesData.ResetChanged();
            }
        }

        /// <summary>Путь к архиву: каталог тестовых документов, иначе поиск вверх от каталога сборки.</summary>
        private static string ResolvePackage(string name)
        {
            // The deployed test documents directory is searched first, and only then the
            // directories above the build output.
            string relative = Path.Combine("G47Shadow", name + ".zip");
            string local = Path.Combine(fDocPath, relative);
            if (File.Exists(local))
                return local;

            // Walks from the assembly base directory up to the filesystem root, checking the
            // add-on test documents folder at each level.
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var candidate = Path.Combine(dir.FullName, "SectorTS", "Addons", "TestDocuments", relative);
                if (File.Exists(candidate))
                    return candidate;
            }
            // Assert.Fail throws, so the return after it only satisfies the compiler.
            Assert.Fail("Не найден пакет сверки: " + relative);
            return null;
        }

        private static G47ShadowResult Run(G47ShadowQueuedJob job)
        {
            G47ShadowResult result = null;
            // The result is assigned inside the async lambda, so reading it afterwards relies on
            // RunOnDispatcher waiting until the lambda completes.
            NewMechanismRuntimeTests.RunOnDispatcher(async () =>
            {
                // The comparison gets the job, a default config, a console logger, a provider
                // returning null and an idle wait of three rounds, each a 300 ms delay followed by
                // a yield at ApplicationIdle priority, so at least 900 ms for pending dispatcher
                // work.
                result = await new G47ShadowComparison(job, new G47ShadowConfig(), line => Console.WriteLine(line),
                        () => null, async () =>
                        {
                            for (int round = 0; round < 3; round++)
                            {
                                await Task.Delay(300);
                                await System.Windows.Threading.Dispatcher.Yield(
                                    System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                            }
                        }).RunAsync();
            });
            return result;
        }

        private static void AssertMatched(G47ShadowResult result)
        {
            Assert.IsNotNull(result);
            // Any outcome other than Matched fails with the reason, the error kind, every goods
            // difference and each exception's type, message and stack.
            if (result.Outcome != G47ShadowOutcome.Matched)
                Assert.Fail("итог " + result.Outcome + " " + result.Reason + (result.Error == null ? ""
                    : " " + G47ShadowSignature.EnumValue(result.Error.Kind) + ": " +
                      string.Join("; ", result.Error.Diffs.SelectMany(Describe)) +
                      string.Join("; ", result.Error.Exceptions.Select(e => e.Type + " " + e.Message + " " + e.Stack))));
            // Even a matched result must produce daily rows, otherwise nothing was actually
            // compared.
            Assert.IsTrue(result.Daily.Count > 0, "нет суточных строк");
        }

        /// <summary>
        /// Produces one line per goods-level field difference and then one line per changed line
        /// with all its fields, for example "тов.3 Field: 10 -&gt; 12".
        /// </summary>
        private static IEnumerable<string> Describe(GoodyDiff diff)
        {
            foreach (var field in diff.GoodyFields)
                yield return $"тов.{diff.GoodyNum} {field.Field}: {field.Old} -> {field.New}";
            foreach (var line in diff.Lines)
                yield return $"тов.{diff.GoodyNum} {line.Key} {line.Kind} " +
                             string.Join(", ", line.Fields.Select(f => f.Field + " " + f.Old + " -> " + f.New));
        }

        #endregion
    }
}
