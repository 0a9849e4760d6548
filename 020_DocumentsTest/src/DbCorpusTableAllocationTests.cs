/*
 * Runs two database-corpus tests over declarations that use the other allocation algorithm in
 * their table costs. Both tests load each declaration, recalculate it, build the DTS and collect
 * violations. The second test first transforms the data to resolution 2. The rounding mode and the
 * XML customs-value switch are global settings, so they are changed per pass and restored in
 * finally. All violations from all documents and modes are gathered into one failure message.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses;
using UnitTests;
using Sector.Core;
using BrokerGTD = BrokerDataClasses.GTD;
using BrokerAppData = BrokerDataClasses.AppData;
using BrokerTotalValue = BrokerDataClasses.TotalValue;
using BrokerDTS1 = BrokerDataClasses.DTS.DTS1;
using BrokerGoodyCost = BrokerDataClasses.GoodyCost;
using BrokerRoundUtils = BrokerDataClasses.RoundUtils;

namespace DocumentsTest
{
    /// <summary>
    /// Проверка табличных начислений на реальной базе.
    /// 
    /// Для ДТ с иным алгоритмом распределения (AllocationAlgorithm=3) в режимах округления
    /// 3, 4 и 5 сверяет графы 13a-23 ОТР с ДТС, г.25а с г.45 ДТС и г.12 с суммой г.45 товаров.
    /// Второй тест делает то же после преобразования данных к резолюции 2.
    /// </summary>
    [TestClass]
    [TestCategory("DbCorpus")]
    public class DbCorpusTableAllocationTests : BaseDbTest
    {
        /// <summary>
        /// Picks undeleted type-2 declarations in which any direct child of TableCosts has
        /// AllocationAlgorithm equal to 3, ordered by date.
        /// </summary>
        private const string TableAllocationQuery = @"
select ID, Num, GTDDate
from GTD
where DocTypeID=2 and IsDeleted=0
  and XmlProperties.exist('/TableCosts/*/AllocationAlgorithm[.=""3""]') = 1
order by GTDDate";

        private static readonly int[] RoundModes = { 3, 4, 5 };
        /// <summary>
        /// In this mode the g.45 against g.25a check is skipped for every goods item.
        /// </summary>
        private const int KedenRoundingMode = 4;
        private static readonly string[] RowNames = { "13a", "13b", "14a", "14b", "14g", "14v", "15", "16", "17", "18", "19", "21", "22", "23" };

        /// <summary>
        /// Both tests share RunOverCorpus and differ only in whether the resolution 2 transform is
        /// applied after loading.
        /// </summary>
        [TestMethod]
        [Timeout(1800000)]
        public void TableAllocatedCharges_MatchOtr_OnRealDocuments()
        {
            RunOverCorpus(transformToResolution2: false);
        }

        [TestMethod]
        [Timeout(1800000)]
        public void TableAllocatedCharges_MatchOtr_AfterTransformToResolution2()
        {
            RunOverCorpus(transformToResolution2: true);
        }

        private void RunOverCorpus(bool transformToResolution2)
        {
            // Throws Inconclusive when the corpus is disabled, unreadable or empty, so the code
            // below always has at least one document.
            var corpus = LoadCorpusOrSkip();
            var failures = new List<string>();
            var checkedGtdCount = 0;
            foreach (var doc in corpus)
            {
                foreach (var mode in RoundModes)
                {
                    // Both globals are captured before they are changed, so finally can put back
                    // whatever the previous pass or test had set.
                    var savedMode = BrokerAppData.Properties.RoundProperty.TableCostRoundMode;
                    var savedXmlFirst = BrokerAppData.Properties.RoundProperty.DtsCustomsValueFromXmlData;
                    try
                    {
                        BrokerAppData.Properties.RoundProperty.TableCostRoundMode = mode;
                        // проверяемая ветка читает г.45 декларации на таможню из XML - XML-first дал бы равенство по определению
                        BrokerAppData.Properties.RoundProperty.DtsCustomsValueFromXmlData = false;

                        var gtd = new BrokerGTD(null, null) { ID = doc.Id };
                        gtd.Load();

                        // The transform runs on the freshly loaded declaration, before any
                        // recalculation.
                        if (transformToResolution2)
                            BrokerDataClasses.Service.GTDService.TransformDataResolution2(gtd);

                        // Counts loaded passes (document × mode), not documents. A Load or
                        // transform that throws is not counted.
                        checkedGtdCount++;
                        CollectFailures(gtd, doc, mode, failures);
                    }
                    catch (Exception ex)
                    {
                        // An exception becomes a violation line instead of ending the loop, so the
                        // remaining documents and modes are still checked.
                        failures.Add($"{doc.Num} режим {mode}: не удалось проверить - {ex.Message.Replace("\r", " ").Replace("\n", " ")}");
                    }
                    finally
                    {
                        BrokerAppData.Properties.RoundProperty.TableCostRoundMode = savedMode;
                        BrokerAppData.Properties.RoundProperty.DtsCustomsValueFromXmlData = savedXmlFirst;
                    }
                }
            }

            // Guards against every pass failing before CollectFailures is reached, which would
            // otherwise leave nothing checked.
            Assert.AreNotEqual(0, checkedGtdCount, "Ни один документ не удалось проверить - тест выродился.");
            if (failures.Count == 0)
                return;
            var sb = new StringBuilder();
            sb.AppendFormat("Нарушений: {0} (проверено прогонов: {1}, документов: {2}){3}", failures.Count, checkedGtdCount, corpus.Count, Environment.NewLine);
            foreach (var f in failures)
                sb.AppendLine("  " + f);
            Assert.Fail(sb.ToString());
        }

        /// <summary>
        /// Собирает нарушения по документу: графа 13a-23, нулевая в ОТР и ненулевая в ДТС;
        /// г.45 ДТС, не равная г.25а (кроме режима округления 4); г.12, не равная сумме г.45 товаров.
        /// </summary>
        private static void CollectFailures(BrokerGTD gtd, DocRef doc, int mode, ICollection<string> failures)
        {
            var tc = gtd.TableCosts;
            var totals = Totals(tc);

            // The totals are captured before recalculation; OtrRow uses only their algorithm and
            // currency.
            tc.RecalcGoodys();

            var dts = new BrokerDTS1(null, 1, false, null, null);
            dts.Assign(gtd);

            // Goods are paired by index, so differing counts stop the check for this document
            // after one line.
            if (dts.Goodys.Count != gtd.Goodys.Count)
            {
                failures.Add($"{doc.Num} режим {mode}: в ДТС {dts.Goodys.Count} товаров вместо {gtd.Goodys.Count}");
                return;
            }

            for (var i = 0; i < gtd.Goodys.Count; i++)
            {
                var g = gtd.Goodys[i];
                var otrRow = OtrRow(gtd, g, totals);
                var dtsRow = DtsRow(dts.Goodys[i]);
                for (var j = 0; j < RowNames.Length; j++)
                {
                    // Only a zero OTR value paired with a non-zero DTS value is reported. For
                    // example, OTR 0 with DTS 12.50 is reported, while OTR 10 with DTS 12 is
                    // skipped.
                    if (otrRow[j] == dtsRow[j] || otrRow[j] != 0m)
                        continue;
                    failures.Add($"{doc.Num} ({doc.Date:dd.MM.yyyy}, Resolution={gtd.Resolution}) режим {mode}: товар {g.GoodyNum} гр.{RowNames[j]} - в ОТР ноль, а в ДТС {dtsRow[j]}");
                }

                // The customs value check is skipped in mode 4.
                if (mode != KedenRoundingMode && dts.Goodys[i].CustomsValue != dts.Goodys[i].G25a)
                {
                    failures.Add($"{doc.Num} режим {mode}: товар {g.GoodyNum} - г.45 {dts.Goodys[i].CustomsValue}, а г.25а ДТС {dts.Goodys[i].G25a}");
                }
            }

            // Sums g45 over the recalculated declaration goods and compares it with the table
            // total.
            var g45 = gtd.Goodys.Sum(g => g.g45);
            if (tc.TotalCustomsValue != g45)
            {
                failures.Add($"{doc.Num} режим {mode}: г.12 {tc.TotalCustomsValue} не равна сумме г.45 {g45}");
            }
        }

        private List<DocRef> LoadCorpusOrSkip()
        {
            // Assert.Inconclusive throws, so this method either returns a non-empty list or ends
            // the test.
            if (!CorpusEnabled())
            {
                Assert.Inconclusive("Корпусные тесты выключены. Включаются параметром прогона StsDbCorpus (см. SectorTS\\Tests\\DocumentsTest\\DbCorpus.runsettings) или переменной STS_DB_CORPUS.");
            }
            List<DocRef> corpus;
            try
            {
                corpus = SelectDocs(TableAllocationQuery);
            }
            catch (Exception ex)
            {
                Assert.Inconclusive("Не удалось прочитать корпус из базы: " + ex.Message);
                // Inconclusive throws before this line is reached. The rethrow lets the compiler
                // treat corpus as assigned after the try.
                throw;
            }
            // An empty corpus makes the test Inconclusive rather than passed.
            if (corpus.Count == 0)
                Assert.Inconclusive("В базе нет ДТ с табличным распределением в ОТР - проверять нечего.");
            return corpus;
        }

        private bool CorpusEnabled()
        {
            // MSTest 2 пишет runsettings Parameters в TestContext.Properties, а не в переменные среды
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STS_DB_CORPUS")))
                return true;
            // The run parameter is read only when the environment variable is unset or empty, and
            // any non-empty value enables the tests.
            var prop = TestContext?.Properties["StsDbCorpus"]?.ToString();
            return !string.IsNullOrEmpty(prop);
        }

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
            // Columns allocated by the other algorithm are converted from their total's currency
            // to KZT and rounded to 2 digits as of the declaration date, so they can be compared
            // with the DTS values.
            for (var j = 0; j < RowNames.Length; j++)
            {
                row[j] = totals[j].AllocationAlgorithm == BrokerDataClasses.AllocationAlgorithm.ИнойАлгоритмРаспределения
                    ? BrokerRoundUtils.Round2(tc.CurrencyList.Convert(totals[j].CurrencyCode, "KZT", raw[j]), 2, gtd.gA.Date)
                    : raw[j];
            }
            return row;
        }

        private static decimal[] DtsRow(BrokerGoodyCost g)
        {
            return new[] { g.G13a, g.G13b, g.G14a, g.G14b, g.G14g, g.G14v, g.G15, g.G16, g.G17, g.G18, g.G19, g.G21, g.G22, g.G23 };
        }

        private static List<DocRef> SelectDocs(string sql)
        {
            var docs = new List<DocRef>();
            using (var cmd = MSSQLUtils.Connection.CreateCommand())
            {
                cmd.CommandText = sql;
                // Command timeout of 600 seconds for the corpus query.
                cmd.CommandTimeout = 600;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // GTDDate is read here so that failure lines can show the document date.
                        docs.Add(new DocRef
                        {
                            Id = (Guid)reader["ID"],
                            Num = Convert.ToString(reader["Num"]),
                            Date = Convert.ToDateTime(reader["GTDDate"])
                        });
                    }
                }
            }
            return docs;
        }

        /// <summary>
        /// Identifies one corpus document. Id is used for loading, while Num and Date appear only
        /// in the failure messages.
        /// </summary>
        private sealed class DocRef
        {
            public Guid Id;
            public string Num;
            public DateTime Date;
        }
    }
}
