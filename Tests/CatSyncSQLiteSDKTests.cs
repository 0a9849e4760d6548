/*
 * Runs SqlGenerator's merge scripts against in-memory SQLite databases and checks the rows that
 * result. Merge chains the generator calls in the order each step needs: create a temp table, fill
 * it from the batch rows, update matching target rows, insert the missing ones, delete the listed
 * rows, then drop the temp table. Rows flattens each result row into a pipe-joined string, so a
 * whole table can be compared in one assertion. Execute runs a script whose statements are
 * separated by semicolons.
 */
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
            // Deleted holds JSON objects as strings. Each one is parsed so that its properties
            // name the columns and values to match.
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
                // Convert.ToString gives an empty string for DBNull, so a null column shows as
                // nothing between separators, as in "|шт".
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
        public void MergeWithoutKeyFlagJoinsOnIdAndEmptyBatchOnlyDeletes()
        {
            using var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            Execute(connection, "create table Country(id text, Code text, Name text);" +
                "insert into Country values ('a', '398', 'old'), ('b', '417', 'Киргизия');");

            // No column is flagged IsKey: the column named "id" in any case becomes the key.
            var table = new BatchResponse.TableModel { Schema = "dbo", Name = "Country" };
            // The batch entry makes Merge write the temp-table steps. The deletions table further
            // down has no batch.
            table.Batches.Add(new BatchResponse.TableBatchModel());
            var columns = new List<BatchResponse.TableColumn> { Column("id", ColumnClrType.String), Column("Code", ColumnClrType.String), Column("Name", ColumnClrType.String) };
            // The batch updates row a, adds row c and does not list row b, which is kept
            // unchanged.
            Execute(connection, Merge(table, columns, new List<List<object>> { new List<object> { "a", "398", "Казахстан" }, new List<object> { "c", "643", "Россия" } }));
            CollectionAssert.AreEqual(new[] { "a|398|Казахстан", "b|417|Киргизия", "c|643|Россия" }, Rows(connection, "select * from Country order by id"));

            // A table with no batches writes only its deletions, matched on every listed column.
            var deletions = new BatchResponse.TableModel { Schema = "dbo", Name = "Country", Deleted = { "{\"id\":\"b\",\"Code\":\"417\"}", "{\"id\":\"c\",\"Code\":\"000\"}" } };
            // Only b is removed: row c exists, but its Code is 643, not 000, so the match on both
            // listed columns fails.
            string sql = Merge(deletions, columns, new List<List<object>>());
            // The target is written as main."Country"; the dbo schema does not appear in the
            // statement.
            StringAssert.StartsWith(sql, "delete from main.\"Country\" where ");
            Execute(connection, sql);
            CollectionAssert.AreEqual(new[] { "a", "c" }, Rows(connection, "select id from Country order by id"));
        }

        [TestMethod]
        public void TempTableInsertGivesLeadingKeyColumnItsOwnValue()
        {
            using var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();

            // A PrimaryKey-flagged column takes a default value; the rows hold only the other columns.
            var table = new BatchResponse.TableModel { Schema = "ref", Name = "Unit" };
            table.Batches.Add(new BatchResponse.TableBatchModel());
            var columns = new List<BatchResponse.TableColumn> { Column("Code", ColumnClrType.String), Column("Name", ColumnClrType.String) };
            columns[0].Attributes = BatchResponse.TableColumn.AttributeFlag.PrimaryKey;
            var sql = new StringBuilder();
            SqlGenerator.GenerateCreateTempTable(sql, table, columns);
            // Each row holds a single value, which lines up with Name.
            SqlGenerator.GenerateInsertsIntoTempTable(sql, table, columns, new List<List<object>> { new List<object> { "шт" } });
            Execute(connection, sql.ToString());
            // The temp table is named schema_name in SQLite's temp database, so ref and Unit give
            // temp.ref_Unit. The empty first field is the Code default, read back as null.
            CollectionAssert.AreEqual(new[] { "|шт" }, Rows(connection, "select * from temp.ref_Unit"));
        }
    }
}
