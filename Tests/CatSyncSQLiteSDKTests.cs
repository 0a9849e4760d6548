using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cat.Sync.SDK.Enums;
using Cat.Sync.SDK.Models;
using Cat.Sync.SQLite.SDK.Helpers;
using Microsoft.Data.Sqlite;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace Tests
{
    [TestClass]
    public class CatSyncSQLiteSDKTests
    {
        static BatchResponse.TableColumn Column(string name, ColumnClrType type, bool isKey = false) =>
            new BatchResponse.TableColumn { Name = name, ClrType = type, IsKey = isKey };

        static string Merge(BatchResponse.TableModel table, List<BatchResponse.TableColumn> columns, List<List<object>> rows)
        {
            var sql = new StringBuilder();
            SqlGenerator.GenerateCreateTempTable(sql, table, columns);
            SqlGenerator.GenerateInsertsIntoTempTable(sql, table, columns, rows);
            SqlGenerator.GenerateUpdatesFromTempTable(sql, table, columns);
            SqlGenerator.GenerateInsertsFromTempTable(sql, table, columns);
            SqlGenerator.GenerateDeletions(sql, table, table.Deleted.Select(JObject.Parse).ToList());
            SqlGenerator.GenerateDropTempTable(sql, table);
            return sql.ToString();
        }

        static List<string> Rows(SqliteConnection connection, string sql)
        {
            var result = new List<string>();
            using var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                result.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i)))));
            }
            return result;
        }

        static void Execute(SqliteConnection connection, string sql)
        {
            using var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        [TestMethod]
        public void MergeScriptBringsTableToBatchAndRecordsCatalog()
        {
            var catalogId = Guid.NewGuid();
            var historyId = Guid.NewGuid();
            using var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            Execute(connection,
                "create table ref_Unit(ID integer not null primary key, Name text, Made text);" +
                "insert into ref_Unit values (1, 'old', null), (3, 'gone', null), (4, 'kept', null);" +
                "create table Settings_Catalogs(ID text, MaxRowId integer);" +
                $"insert into Settings_Catalogs values ('{catalogId}', 0);" +
                "create table Settings_CatalogsHistory(ID text, HistoryDate text, Description text, CatalogsID text, CNT integer, IsInternal integer);" +
                "create table Settings_SynchronizationsHistory(EventDate text, HistoryId text);");

            var table = new BatchResponse.TableModel { Schema = "ref", Name = "Unit", Deleted = { "{\"ID\":3}" } };
            table.Batches.Add(new BatchResponse.TableBatchModel { Length = 2 });
            var columns = new List<BatchResponse.TableColumn>
            {
                Column("ID", ColumnClrType.Int32, true),
                Column("Name", ColumnClrType.String),
                new BatchResponse.TableColumn { Name = "Made", ClrType = ColumnClrType.DateTime, IsNullable = true }
            };
            var rows = new List<List<object>>
            {
                new List<object> { 1, "pc", new DateTime(2024, 1, 5, 10, 30, 0) },
                new List<object> { 2, "o'clock", null }
            };
            var history = new List<BatchResponse.CatalogHistoryModel>
            {
                new BatchResponse.CatalogHistoryModel { Id = historyId, Date = new DateTime(2024, 1, 5), Description = "Единицы", Version = 7 }
            };

            var sql = new StringBuilder(Merge(table, columns, rows));
            SqlGenerator.GenerateUpdateCatalogInfo(sql, catalogId, 2);
            SqlGenerator.GenerateInsertsIntoCatalogsHistory(sql, catalogId, history);
            SqlGenerator.GenerateInsertsIntoSynchronizationsHistory(sql, history);
            Execute(connection, sql.ToString());

            CollectionAssert.AreEqual(new[] { "1|pc|2024-01-05 10:30:00", "2|o'clock|", "4|kept|" }, Rows(connection, "select ID, Name, Made from ref_Unit order by ID"));
            CollectionAssert.AreEqual(new[] { "2" }, Rows(connection, "select MaxRowId from Settings_Catalogs"));
            CollectionAssert.AreEqual(new[] { $"{historyId}|2024-01-05 00:00:00|Единицы|{catalogId}|7|0" }, Rows(connection, "select * from Settings_CatalogsHistory"));
            CollectionAssert.AreEqual(new[] { historyId.ToString() }, Rows(connection, "select HistoryId from Settings_SynchronizationsHistory"));
            Assert.AreEqual(0, Rows(connection, "select name from sqlite_temp_master").Count);
        }

        [TestMethod]
        public void MergeWithoutKeyFlagJoinsOnIdAndEmptyBatchOnlyDeletes()
        {
            using var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            Execute(connection, "create table Country(id text, Code text, Name text);" +
                "insert into Country values ('a', '398', 'old'), ('b', '417', 'Киргизия');");

            // No column is flagged IsKey: the column named "id" in any case becomes the key.
            var table = new BatchResponse.TableModel { Schema = "dbo", Name = "Country" };
            table.Batches.Add(new BatchResponse.TableBatchModel());
            var columns = new List<BatchResponse.TableColumn> { Column("id", ColumnClrType.String), Column("Code", ColumnClrType.String), Column("Name", ColumnClrType.String) };
            Execute(connection, Merge(table, columns, new List<List<object>> { new List<object> { "a", "398", "Казахстан" }, new List<object> { "c", "643", "Россия" } }));
            CollectionAssert.AreEqual(new[] { "a|398|Казахстан", "b|417|Киргизия", "c|643|Россия" }, Rows(connection, "select * from Country order by id"));

            // A table with no batches writes only its deletions, matched on every listed column.
            var deletions = new BatchResponse.TableModel { Schema = "dbo", Name = "Country", Deleted = { "{\"id\":\"b\",\"Code\":\"417\"}", "{\"id\":\"c\",\"Code\":\"000\"}" } };
            string sql = Merge(deletions, columns, new List<List<object>>());
            StringAssert.StartsWith(sql, "delete from main.\"Country\" where ");
            Execute(connection, sql);
            CollectionAssert.AreEqual(new[] { "a", "c" }, Rows(connection, "select id from Country order by id"));
        }
    }
}
