/*
 * Times and cross-checks two ways of loading the declaration journal from the test database, both
 * reading through MSSQLUtils.Connection. Two tests time a loader each and write the elapsed
 * milliseconds to TestContext. The third runs both loaders and checks that they return the same
 * IDs with equal key fields. The nested LegacyLoader holds the reference query and its row
 * mapping, while GTDDocDataLoader.LoadAll is the loader being measured.
 */
using Broker;
using BrokerDataClasses;
using Dapper;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using UnitTests;

namespace DocumentsTest.PerformanceTests
{
    /// <summary>
    /// Замер ускорения загрузки списка ДТ (журнала).
    ///
    /// Что мы сравниваем:
    ///   LEGACY      — старый SELECT (ORDER BY NumID Desc, без NOLOCK).
    ///   OPTIMIZED   — Broker.GTDDocDataLoader.LoadAll
    ///
    ///   Тесты пишут в TestContext время загрузки (ms).
    /// </summary>
    [TestClass]
    public class GTDJournalPerformanceTests : BaseDbTest
    {
        [TestMethod]
        public void LoadAll_LegacyBaseline_MeasureOnce()
        {
            // The stopwatch covers both query execution and the mapping of every row, since
            // LoadAll fills the whole list before returning.
            var sw = Stopwatch.StartNew();
            var legacy = LegacyLoader.LoadAll(MSSQLUtils.Connection);
            sw.Stop();

            TestContext?.WriteLine("[LEGACY baseline] {0} docs in {1} ms", legacy.Count, sw.ElapsedMilliseconds);
            // The count is checked after logging, so a timing is still written when the database
            // holds no declarations and the test fails.
            Assert.IsTrue(legacy.Count > 0, "В тестовой БД нет ДТ — замер не имеет смысла");
        }

        [TestMethod]
        public void LoadAll_Optimized_MeasureThreeRuns()
        {
            // Starting at long.MaxValue makes the first run's time the first minimum; with runs of
            // 120, 95 and 101 ms the best logged is 95.
            long best = long.MaxValue;
            int lastCount = 0;

            for (int i = 0; i < 3; i++)
            {
                var sw = Stopwatch.StartNew();
                var optimized = GTDDocDataLoader.LoadAll(MSSQLUtils.Connection);
                sw.Stop();

                // Only the last run's count is asserted; the earlier counts appear only in the
                // log.
                lastCount = optimized.Count;
                best = Math.Min(best, sw.ElapsedMilliseconds);
                TestContext?.WriteLine("[OPTIMIZED run#{0}] {1} docs in {2} ms", i, optimized.Count, sw.ElapsedMilliseconds);
            }

            TestContext?.WriteLine("[OPTIMIZED best] {0} ms", best);
            Assert.IsTrue(lastCount > 0, "В тестовой БД нет ДТ — замер не имеет смысла");
        }

        /// <summary>
        /// Бизнес-эквивалентность: ключевые поля
        /// (NumID, Status, Reserve5, TotalCustomsCost, GTDDate, Resolution)
        /// идентичны в обоих результатах.
        /// </summary>
        [TestMethod]
        public void LoadAll_Optimized_MatchesLegacy_OnKeyFields()
        {
            var legacy = LegacyLoader.LoadAll(MSSQLUtils.Connection);
            var optimized = GTDDocDataLoader.LoadAll(MSSQLUtils.Connection);

            // Equal counts, together with each optimized ID being found among the legacy IDs, mean
            // both results hold the same IDs, given that IDs are unique.
            Assert.AreEqual(legacy.Count, optimized.Count, "Количество загруженных ДТ должно совпадать");

            // ToDictionary throws on a duplicate key, so each ID must appear once in the legacy
            // result. Matching by ID makes the check independent of row order, which the legacy
            // query sets by NumID.
            var legacyById = legacy.ToDictionary(d => d.ID);
            int checked_ = 0;
            foreach (var opt in optimized)
            {
                Assert.IsTrue(legacyById.TryGetValue(opt.ID, out var leg), $"Оптимизированный лоадер вернул ID, которого нет в legacy: {opt.ID}");

                Assert.AreEqual(leg.NumID, opt.NumID, $"NumID differs for {opt.ID}");
                Assert.AreEqual(leg.Status, opt.Status, $"Status differs for {opt.ID}");
                Assert.AreEqual(leg.Reserve5, opt.Reserve5, $"Reserve5 differs for {opt.ID}");
                Assert.AreEqual(leg.TotalCustomsCost, opt.TotalCustomsCost, $"TotalCustomsCost differs for {opt.ID}");
                Assert.AreEqual(leg.GTDDate, opt.GTDDate, $"GTDDate differs for {opt.ID}");
                Assert.AreEqual(leg.Resolution, opt.Resolution, $"Resolution differs for {opt.ID}");
                checked_++;
            }

            TestContext?.WriteLine("Equivalence check passed on {0} rows", checked_);
        }

        /// <summary>
        /// Реализация legacy-запроса загрузки журнала ДТ.
        /// </summary>
        private static class LegacyLoader
        {
            /// <summary>
            /// Joins users to get the user name and keeps rows with DocTypeID 2 that are neither
            /// deleted nor cloud-only, sorted by NumID descending.
            /// </summary>
            private const string Sql = @"select gtd.ID,gtd.NumID,VTO_sign,gtd.Comment,gtd.CreateDate,gtd.ReportDate,gtd.Direction,gtd.[Proc],
gtd.forwarder,gtd.consignee,gtd.CountGoody,gtd.KDTReport, gtd.GTDDate,gtd.KeyNum,gtd.Num,gtd.DopInfo,
gtd.UserID,gtd.DTuslovnijvipusk,u.Name as [User], gtd.[Status], gtd.[GoodDescription],
gtd.[TotalCustomsCost], gtd.[TotalWeightNetto], gtd.[TotalWeightBrutto], gtd.Status, gtd.g37,  g7_str, G9_STR , DT_Anylirovana, IIN, gtd.[ContainersDescription],
                    DTSExists, KDTExists, PGCExists, gtd.Resolution
                from gtd left join users u on u.id=gtd.UserID
                where gtd.DocTypeID = 2 and IsDeleted = 0 and gtd.IsCloudOnly = 0
                order by NumID Desc";

            public static List<DocData> LoadAll(SqlConnection connection)
            {
                // 4096 is only an initial capacity; the list still grows beyond it.
                var result = new List<DocData>(4096);
                // ExecuteReader needs a connection that is already open. This method neither opens
                // nor closes it, and the using blocks dispose only the command and the reader.
                using (var cmd = new SqlCommand(Sql, connection))
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read())
                        result.Add(Map(r));
                }
                return result;
            }

            private static DocData Map(SqlDataReader r)
            {
                // These three flags are cast without a DBNull check, so those columns must be
                // non-null in every row or the cast throws.
                bool dts = (bool)r["DTSExists"];
                bool kdt = (bool)r["KDTExists"];
                bool pgc = (bool)r["PGCExists"];

                var d = new DocData();
                // Reserve5 collects labels in the order of the kdt, dts and pgc checks, joined by
                // ", ". With kdt false and dts and pgc true it becomes "ДТС, Расчет обеспечения";
                // with all three false it stays unset.
                if (kdt) d.Reserve5 = "КДТ";
                if (dts) d.Reserve5 = string.IsNullOrEmpty(d.Reserve5) ? "ДТС" : d.Reserve5 + ", ДТС";
                if (pgc) d.Reserve5 = string.IsNullOrEmpty(d.Reserve5) ? "Расчет обеспечения" : d.Reserve5 + ", Расчет обеспечения";
                // Each optional column is assigned only when it is not DBNull, so a database null
                // leaves the DocData default for that property.
                if (r["Comment"] != DBNull.Value) d.Comment = (string)r["Comment"];
                if (r["CreateDate"] != DBNull.Value) d.CreateDate = Convert.ToDateTime(r["CreateDate"]);
                // ReportDate keeps only the date part, while CreateDate and GTDDate keep their
                // time of day.
                if (r["ReportDate"] != DBNull.Value) d.ReportDate = Convert.ToDateTime(r["ReportDate"]).Date;
                // KDTReport and DTuslovnijvipusk are read as integers, and only the value 1 maps
                // to true.
                if (r["KDTReport"] != DBNull.Value) d.KDTReport = (int)r["KDTReport"] == 1;
                if (r["NumID"] != DBNull.Value) d.NumID = (string)r["NumID"];
                if (r["Direction"] != DBNull.Value) d.Direction = (string)r["Direction"];
                if (r["Proc"] != DBNull.Value) d.Proc = (string)r["Proc"];
                if (r["forwarder"] != DBNull.Value) d.forwarder = (string)r["forwarder"];
                if (r["consignee"] != DBNull.Value) d.consignee = (string)r["consignee"];
                if (r["CountGoody"] != DBNull.Value) d.CountGoody = Convert.ToInt32(r["CountGoody"]);
                if (r["GTDDate"] != DBNull.Value) d.GTDDate = Convert.ToDateTime(r["GTDDate"]);
                if (r["KeyNum"] != DBNull.Value) d.KeyNum = (string)r["KeyNum"];
                if (r["Num"] != DBNull.Value) d.Num = (string)r["Num"];
                if (r["User"] != DBNull.Value) d.User = (string)r["User"];
                if (r["DopInfo"] != DBNull.Value) d.DopInfo = (string)r["DopInfo"];
                if (r["UserID"] != DBNull.Value) d.UserID = (Guid)r["UserID"];
                if (r["GoodDescription"] != DBNull.Value) d.GoodDescription = (string)r["GoodDescription"];
                // Unboxing casts such as (decimal) and (int) need the column's exact CLR type,
                // whereas Convert.ToInt32 and Convert.ToDateTime accept other convertible types.
                if (r["TotalCustomsCost"] != DBNull.Value) d.TotalCustomsCost = ((decimal)r["TotalCustomsCost"]).Normalize();
                if (r["TotalWeightNetto"] != DBNull.Value) d.TotalWeightNetto = ((decimal)r["TotalWeightNetto"]).Normalize();
                if (r["TotalWeightBrutto"] != DBNull.Value) d.TotalWeightBrutto = ((decimal)r["TotalWeightBrutto"]).Normalize();
                if (r["Status"] != DBNull.Value) d.Status = (int)r["Status"];
                if (r["DTuslovnijvipusk"] != DBNull.Value) d.UslVipusk = (int)r["DTuslovnijvipusk"] == 1;
                if (r["VTO_sign"] != DBNull.Value) d.IsVTO = (bool)r["VTO_sign"];
                d.ID = (Guid)r["ID"];
                if (r["g37"] != DBNull.Value) d.g37 = (string)r["g37"];
                // SqlDataReader falls back to case-insensitive name matching, so G9_str and G7_str
                // find the G9_STR and g7_str columns. Line breaks become spaces, so "a\r\nb" turns
                // into "a  b" with two spaces.
                if (r["G9_str"] != DBNull.Value) d.G9_STR = ((string)r["G9_str"])?.Replace("\n", " ")?.Replace("\r", " ") ?? "";
                if (r["G7_str"] != DBNull.Value) d.G7_STR = (string)r["G7_str"];
                if (r["IIN"] != DBNull.Value) d.IIN = (string)r["IIN"];
                if (r["DT_Anylirovana"] != DBNull.Value) d.DT_Anylirovana = (bool)r["DT_Anylirovana"];
                if (r["ContainersDescription"] != DBNull.Value) d.ContainersDescription = (string)r["ContainersDescription"];
                // Unboxing to the DtResolution enum works only when the column's boxed type
                // matches the enum's underlying type.
                if (r["Resolution"] != DBNull.Value) d.Resolution = (DtResolution)r["Resolution"];
                return d;
            }
        }
    }
}
