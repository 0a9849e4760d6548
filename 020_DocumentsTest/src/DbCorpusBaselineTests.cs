/*
 * Recomputes the table-cost calculation for every declaration in a database corpus and compares
 * the result line by line with a committed baseline text file. SelectDocs supplies the corpus, and
 * BuildHeader fingerprints it. For each document and rounding mode, Profile loads the declaration,
 * recalculates it, builds the DTS from it and writes one text line per mismatch. The rounding mode
 * is a global static setting, so it is set before each profile and restored afterwards. The sorted
 * lines, headed by the fingerprint, either overwrite the baseline or are diffed against it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerGTD = BrokerDataClasses.GTD;
using BrokerAppData = BrokerDataClasses.AppData;
using BrokerDTS1 = BrokerDataClasses.DTS.DTS1;
using BrokerGoodyCost = BrokerDataClasses.GoodyCost;
using BrokerTotalValue = BrokerDataClasses.TotalValue;
using BrokerRoundUtils = BrokerDataClasses.RoundUtils;
using UnitTests;
using Sector.Core;

namespace DocumentsTest
{
    /// <summary>
    /// Сверка профиля расчёта реальных деклараций из базы с эталоном.
    /// 
    /// Для каждого документа корпуса (DocTypeID=2, больше одного товара, не списком,
    /// CalcCostMode=0) в режимах округления 3 и 4 собирается профиль: расхождения табличных
    /// начислений ОТР и ДТС по графам 13a-23, расхождения г.25а с г.45 ДТС и г.12 с суммой г.45.
    /// Эталон хранится в SectorTS/Addons/TestDocuments/DbCorpus/baseline.txt; первая строка -
    /// шапка «корпус: база=&lt;имя&gt; документов=&lt;N&gt; отпечаток=&lt;…&gt;». Если корпус сменился,
    /// сверка завершается как Inconclusive.
    /// 
    /// Параметры прогона:
    ///   "TestRun.Parameters$StsDbCorpus=1"                        - включить (или переменная STS_DB_CORPUS)
    ///   "TestRun.Parameters$StsDbCorpusUpdateBaseline=1"          - пересчитать эталон и выйти как Inconclusive
    /// </summary>
    [TestClass]
    [TestCategory("DbCorpus")]
    public class DbCorpusBaselineTests : BaseDbTest
    {
        /// <summary>
        /// Selects undeleted type-2 declarations with more than one goods item. A missing
        /// IsListGoodys value counts as 0, so those documents stay in. A missing CalcCostMode
        /// yields NULL and drops the document. The Num, ID ordering only fixes the read order,
        /// because the profile is sorted later anyway.
        /// </summary>
        private const string CorpusQuery = @"
select ID, Num, GTDDate
from GTD
where DocTypeID=2 and IsDeleted=0
  and CountGoody > 1
  and isnull(XmlProperties.value('(/IsListGoodys)[1]','int'),0) <> 1
  and XmlProperties.value('(/TableCosts/CalcCostMode)[1]','int') = 0
order by Num, ID";

        /// <summary>
        /// Each document is profiled once per mode, so a document can add lines for mode 3, for
        /// mode 4, or for both.
        /// </summary>
        private static readonly int[] RoundModes = { 3, 4 };
        /// <summary>
        /// Index j in RowNames, Totals, OtrRow's raw array and DtsRow must name the same column.
        /// Reordering one of them without the others pairs the wrong columns and mislabels the
        /// lines.
        /// </summary>
        private static readonly string[] RowNames = { "13a", "13b", "14a", "14b", "14g", "14v", "15", "16", "17", "18", "19", "21", "22", "23" };

        /// <summary>
        /// 3600000 ms is a one-hour limit for the whole corpus run.
        /// </summary>
        [TestMethod]
        [Timeout(3600000)]
        public void CalculationProfile_MatchesBaseline()
        {
            // Assert.Inconclusive throws, so the rest of the method runs only when the corpus
            // switch is set.
            if (!CorpusEnabled())
            {
                Assert.Inconclusive("Корпусные тесты выключены. Включаются параметром прогона StsDbCorpus (см. SectorTS\\Tests\\DocumentsTest\\DbCorpus.runsettings) или переменной STS_DB_CORPUS.");
            }

            var baselinePath = BaselinePath();
            var docs = SelectDocs();
            if (docs.Count == 0)
                Assert.Inconclusive("В базе нет ДТ, подходящих под корпус - проверять нечего.");

            // The header depends only on the selected IDs and the database name, not on any
            // calculated value, so it detects a changed corpus rather than a changed calculation.
            var header = BuildHeader(docs);
            var profile = new List<string>();
            foreach (var doc in docs)
            {
                foreach (var mode in RoundModes)
                {
                    // TableCostRoundMode is global state read by the calculation. Restoring it in
                    // finally keeps one mode or a thrown exception from leaking into the next pass
                    // or into other tests.
                    var savedMode = BrokerAppData.Properties.RoundProperty.TableCostRoundMode;
                    try
                    {
                        BrokerAppData.Properties.RoundProperty.TableCostRoundMode = mode;
                        // A throwing document is not dropped: it becomes an "ошибка" line, so new
                        // or vanished errors also show up in the diff.
                        Profile(doc, mode, profile);
                    }
                    catch (Exception ex)
                    {
                        // Line breaks are flattened so that each profile entry stays a single line
                        // in the baseline file.
                        profile.Add($"{doc.Num}|{mode}|ошибка|{ex.Message.Replace("\r", " ").Replace("\n", " ")}");
                    }
                    finally
                    {
                        BrokerAppData.Properties.RoundProperty.TableCostRoundMode = savedMode;
                    }
                }
            }
            // Ordinal sorting makes the file content independent of culture and of document order,
            // which keeps the baseline diff stable between runs.
            profile.Sort(StringComparer.Ordinal);

            var current = new List<string> { header };
            current.AddRange(profile);

            // The update branch runs before any comparison, and its Inconclusive throws, so a
            // rewrite never also reports a failure.
            if (ShouldUpdateBaseline())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(baselinePath));
                // UTF-8 is written without a BOM, so the header read back by ReadAllLines matches
                // the generated header byte for byte.
                File.WriteAllLines(baselinePath, current, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
                Assert.Inconclusive($"Эталон перезаписан: {baselinePath}{Environment.NewLine}Строк: {profile.Count}. Проверьте диф и закоммитьте.");
            }

            if (!File.Exists(baselinePath))
            {
                Assert.Inconclusive($"Эталон не найден: {baselinePath}{Environment.NewLine}Снимите его прогоном с параметром StsDbCorpusUpdateBaseline=1.");
            }

            var expected = File.ReadAllLines(baselinePath).ToList();
            // An empty baseline file skips the header check. Every current profile line is then
            // reported as added.
            if (expected.Count > 0 && expected[0] != header)
            {
                Assert.Inconclusive("Эталон снят на другом корпусе, сверка невозможна." + Environment.NewLine +
                             $"  эталон: {expected[0]}" + Environment.NewLine +
                             $"  сейчас: {header}");
            }
            // Except works with sets, so a line that repeats in the current profile or in the
            // baseline counts only once in either direction.
            var expectedProfile = expected.Skip(1).ToList();
            var added = profile.Except(expectedProfile, StringComparer.Ordinal).ToList();
            var removed = expectedProfile.Except(profile, StringComparer.Ordinal).ToList();
            if (added.Count == 0 && removed.Count == 0)
                return;

            var sb = new StringBuilder();
            sb.AppendFormat("Профиль разошёлся с эталоном: появилось {0}, пропало {1} (документов: {2}).{3}",
                added.Count, removed.Count, docs.Count, Environment.NewLine);
            // At most 40 lines are listed per direction. For example, 55 added lines print 40
            // entries and "... ещё 15".
            foreach (var line in added.Take(40)) sb.AppendLine("  + " + line);
            if (added.Count > 40) sb.AppendLine($"  ... ещё {added.Count - 40}");
            foreach (var line in removed.Take(40)) sb.AppendLine("  - " + line);
            if (removed.Count > 40) sb.AppendLine($"  ... ещё {removed.Count - 40}");
            sb.AppendLine("Если изменение ожидаемое - переснимите эталон: StsDbCorpusUpdateBaseline=1");
            Assert.Fail(sb.ToString());
        }

        /// <summary>
        /// Пишет профиль расчёта ДТ строками «{Num}|{режим}|вид|...»: расхождения ОТР и ДТС по
        /// графам 13a-23, г.25а с г.45 ДТС и г.12 с суммой г.45.
        /// </summary>
        private static void Profile(DocRef doc, int mode, ICollection<string> lines)
        {
            // The declaration is loaded fresh for every mode, so one mode's recalculation does not
            // carry over into the next pass.
            var gtd = new BrokerGTD(null, null) { ID = doc.Id };
            gtd.Load();
            var tc = gtd.TableCosts;
            // The totals array is captured before RecalcGoodys. OtrRow reads only their
            // AllocationAlgorithm and CurrencyCode.
            var totals = Totals(tc);
            tc.RecalcGoodys();

            // The DTS is built from the declaration after RecalcGoodys, so it reflects the
            // recalculated goods.
            var dts = new BrokerDTS1(null, 1, false, null, null);
            dts.Assign(gtd);

            // The goods are paired by index below, so differing counts cannot be compared column
            // by column. The document gets a single "состав" line instead.
            if (dts.Goodys.Count != gtd.Goodys.Count)
            {
                lines.Add($"{doc.Num}|{mode}|состав|в ДТС {dts.Goodys.Count} товаров вместо {gtd.Goodys.Count}");
                return;
            }

            for (var i = 0; i < gtd.Goodys.Count; i++)
            {
                var g = gtd.Goodys[i];
                var otrRow = OtrRow(gtd, g, totals);
                var dtsRow = DtsRow(dts.Goodys[i]);
                for (var j = 0; j < RowNames.Length; j++)
                {
                    // Decimal values are compared exactly, so even a one-tiyn rounding difference
                    // produces a line.
                    if (otrRow[j] != dtsRow[j])
                        lines.Add($"{doc.Num}|{mode}|ДТС!=ОТР|товар {g.GoodyNum} гр.{RowNames[j]}: ОТР {otrRow[j]} ДТС {dtsRow[j]}");
                }

                // Compares two fields of the same DTS goods entry, independently of the OTR row.
                if (dts.Goodys[i].CustomsValue != dts.Goodys[i].G25a)
                    lines.Add($"{doc.Num}|{mode}|г25а!=г45|товар {g.GoodyNum}: г.45 {dts.Goodys[i].CustomsValue} г.25а {dts.Goodys[i].G25a}");
            }

            // The sum is taken over the declaration's goods after RecalcGoodys, and is then
            // compared with the table's total customs value.
            var g45 = gtd.Goodys.Sum(g => g.g45);
            if (tc.TotalCustomsValue != g45)
                lines.Add($"{doc.Num}|{mode}|г12!=Σг45|г.12 {tc.TotalCustomsValue} сумма {g45}");
        }

        /// <summary>Шапка эталона: имя базы, число документов и отпечаток набора идентификаторов.</summary>
        private static string BuildHeader(IEnumerable<DocRef> docs)
        {
            // Each Guid is formatted as 32 hex digits without dashes. The values are sorted
            // ordinally and joined with ';', so the fingerprint does not depend on query order.
            var idsHash = string.Join(";", docs.Select(d => d.Id.ToString("N")).OrderBy(s => s, StringComparer.Ordinal));
            string hash;
            using (var sha = SHA256.Create())
                hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(idsHash))).Replace("-", "").Substring(0, 16);
            // "?" stands in for the database name when no shared connection exists, so the header
            // still builds.
            var database = MSSQLUtils.Connection == null ? "?" : MSSQLUtils.Connection.Database;
            return $"# корпус: база={database} документов={docs.Count()} отпечаток={hash}";
        }

        private static string BaselinePath()
        {
            // Trailing separators are trimmed first, because otherwise GetParent would return the
            // same folder instead of its parent. The baseline path is then resolved from the
            // parent of the application folder.
            var testsDir = Directory.GetParent(BaseTest.fAppPath.TrimEnd('\\', '/'));
            // Inconclusive throws, so the null testsDir is never dereferenced below.
            if (testsDir == null)
                Assert.Inconclusive("Не удалось определить корень репозитория от " + BaseTest.fAppPath);
            return Path.Combine(testsDir.FullName, "SectorTS", "Addons", "TestDocuments", "DbCorpus", "baseline.txt");
        }

        private bool CorpusEnabled()
        {
            // Any non-empty value enables the corpus, including "0".
            return RunParameter("STS_DB_CORPUS", "StsDbCorpus") != null;
        }

        private bool ShouldUpdateBaseline()
        {
            return RunParameter("STS_DB_CORPUS_UPDATE_BASELINE", "StsDbCorpusUpdateBaseline") != null;
        }

        private string RunParameter(string envName, string paramName)
        {
            // MSTest 2 пишет runsettings Parameters в TestContext.Properties, а не в переменные среды
            var env = Environment.GetEnvironmentVariable(envName);
            // The environment variable takes priority; an empty value counts as unset and falls
            // through to the run parameter.
            if (!string.IsNullOrEmpty(env))
                return env;
            // Without a TestContext, or with the property absent, the result is null and the
            // switch is off.
            var prop = TestContext?.Properties[paramName]?.ToString();
            if (!string.IsNullOrEmpty(prop))
                return prop;
            return null;
        }

        /// <summary>
        /// The order here must match RowNames and the goods arrays in OtrRow and DtsRow.
        /// </summary>
        private static BrokerTotalValue[] Totals(BrokerDataClasses.TableCosts tc)
        {
            // 13a, 13b, 14a, 14b, 14g, 14v, 15, 16, 17, 18, 19, 21, 22, 23
            return new[] { tc.TotalG13a, tc.TotalG13b, tc.TotalG14a, tc.TotalG14b, tc.TotalG14g, tc.TotalG14v, tc.TotalG15, tc.TotalG16, tc.TotalG17, tc.TotalG18, tc.TotalG19, tc.TotalG21, tc.TotalG22, tc.TotalG23 };
        }

        /// <summary>Начисления товара по графам; распределённые иным алгоритмом пересчитываются в KZT и округляются до 2 знаков.</summary>
        private static decimal[] OtrRow(BrokerGTD gtd, BrokerDataClasses.GTDGoody g, BrokerTotalValue[] totals)
        {
            var tc = gtd.TableCosts;
            var raw = new[] { g.TableCostG13a, g.TableCostG13b, g.TableCostG14a, g.TableCostG14b, g.TableCostG14g, g.TableCostG14v, g.TableCostG15, g.TableCostG16, g.TableCostG17, g.TableCostG18, g.TableCostG19, g.TableCostG21, g.TableCostG22, g.TableCostG23 };
            var row = new decimal[RowNames.Length];
            // For example, a goods value in a foreign currency allocated by the other algorithm is
            // converted to KZT and rounded to 2 digits as of the declaration date. Other values
            // pass through unchanged.
            for (var j = 0; j < RowNames.Length; j++)
                row[j] = totals[j].AllocationAlgorithm == BrokerDataClasses.AllocationAlgorithm.ИнойАлгоритмРаспределения
                    ? BrokerRoundUtils.Round2(tc.CurrencyList.Convert(totals[j].CurrencyCode, "KZT", raw[j]), 2, gtd.gA.Date)
                    : raw[j];
            return row;
        }

        private static decimal[] DtsRow(BrokerGoodyCost g)
        {
            return new[] { g.G13a, g.G13b, g.G14a, g.G14b, g.G14g, g.G14v, g.G15, g.G16, g.G17, g.G18, g.G19, g.G21, g.G22, g.G23 };
        }

        private static List<DocRef> SelectDocs()
        {
            var docs = new List<DocRef>();
            // Uses the shared connection from the test base. The command timeout is 900 seconds.
            using (var cmd = MSSQLUtils.Connection.CreateCommand())
            {
                cmd.CommandText = CorpusQuery;
                cmd.CommandTimeout = 900;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // ID must hold a uniqueidentifier, because the cast to Guid fails
                        // otherwise.
                        docs.Add(new DocRef
                        {
                            Id = (Guid)reader["ID"],
                            Num = Convert.ToString(reader["Num"])
                        });
                    }
                }
            }
            return docs;
        }

        /// <summary>
        /// Holds the identity of one corpus document: the ID loads it, and Num labels its profile
        /// lines.
        /// </summary>
        private sealed class DocRef
        {
            public Guid Id;
            public string Num;
        }
    }
}
