/*
 * Builds SQLite script text that merges one batch of rows into a local database. For each table,
 * the temp-table statements depend on each other in this order: create a temp table, fill it with
 * the batch rows, insert rows whose key is missing from the main table, update matching main rows
 * from it, then drop it. Deletions and catalog bookkeeping are emitted by separate methods. Every
 * method appends to a StringBuilder the caller supplies. Values are written as inline SQL literals
 * through the GenerateColumnValue overloads, and every identifier passes through QuoteIdentifier,
 * with table names taken from GetFullTableName.
 */
using Cat.Sync.SDK.Enums;
using Cat.Sync.SDK.Helpers;
using Cat.Sync.SDK.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BatchResponse = Cat.Sync.SDK.Models.BatchResponse;
using TableColumn = Cat.Sync.SDK.Models.BatchResponse.TableColumn;
using TableModel = Cat.Sync.SDK.Models.BatchResponse.TableModel;

namespace Cat.Sync.SQLite.SDK.Helpers
{
    public static class SqlGenerator
    {
        /// <summary>
        /// Used below as the number of rows per insert statement. Values are inlined as literals,
        /// so this caps rows rather than bound variables.
        /// </summary>
        static readonly int SQLITE_MAX_VARIABLE_NUMBER = 999;

        /// <summary>
        /// Wraps a name in double quotes and doubles any embedded quote, so a"b becomes "a""b" and
        /// the name stays a single identifier.
        /// </summary>
        static string QuoteIdentifier(string name)
            => "\"" + name.Replace("\"", "\"\"") + "\"";

        /// <summary>
        /// Writes one column definition for create table: the quoted name, a SQLite type, and not
        /// null for a non-nullable column, leaving a trailing space. Text-like columns other than
        /// DateTime get nocase collation, so comparisons and key matches on them ignore ASCII case.
        /// </summary>
        public static void GenerateColumn(StringBuilder result, TableColumn column)
        {
            result.Append(QuoteIdentifier(column.Name)).Append(' ');
            switch (column.ClrType)
            {
                case ColumnClrType.Std_Boolean:
                case ColumnClrType.Std_Byte:
                case ColumnClrType.Std_SByte:
                case ColumnClrType.Std_Int16:
                case ColumnClrType.Std_UInt16:
                case ColumnClrType.Std_Int32:
                case ColumnClrType.Std_UInt32:
                case ColumnClrType.Std_Int64:
                case ColumnClrType.Std_UInt64:
                case ColumnClrType.Std_TimeSpan:
                    // Booleans and TimeSpans are stored as integers, which matches the 1/0 and
                    // tick literals that GenerateColumnValue writes.
                    result.Append("integer").Append(' ');
                    break;
                // DateTime is plain text without nocase and holds the yyyy-MM-dd HH:mm:ss strings
                // that GenerateColumnValue writes.
                case ColumnClrType.Std_DateTime:
                    result.Append("text").Append(' ');
                    break;
                case ColumnClrType.Std_Char:
                case ColumnClrType.Std_Guid:
                case ColumnClrType.Std_String:
                    result.Append("text collate nocase").Append(' ');
                    break;
                case ColumnClrType.Std_Single:
                case ColumnClrType.Std_Double:
                case ColumnClrType.Std_Decimal:
                    result.Append("real").Append(' ');
                    break;
                case ColumnClrType.Std_Bytes:
                    result.Append("blob").Append(' ');
                    break;
                default:
                    throw new NotImplementedException("Не удалось определить тип колонки");
            }
            if (!column.IsNullable)
            {
                result.Append("not null").Append(' ');
            }
        }

        /// <summary>
        /// Returns the same type mapping as GenerateColumn, but as a string, without collation and
        /// without a trailing space; for example, a non-nullable Int32 column yields "integer not
        /// null".
        /// </summary>
        public static string GenerateType(TableColumn column)
        {
            string result = null;

            switch (column.ClrType)
            {
                case ColumnClrType.Std_Boolean:
                case ColumnClrType.Std_Byte:
                case ColumnClrType.Std_SByte:
                case ColumnClrType.Std_Int16:
                case ColumnClrType.Std_UInt16:
                case ColumnClrType.Std_Int32:
                case ColumnClrType.Std_UInt32:
                case ColumnClrType.Std_Int64:
                case ColumnClrType.Std_UInt64:
                case ColumnClrType.Std_TimeSpan:
                    result = "integer";
                    break;
                case ColumnClrType.Std_Char:
                case ColumnClrType.Std_DateTime:
                case ColumnClrType.Std_Guid:
                case ColumnClrType.Std_String:
                    result = "text";
                    break;
                case ColumnClrType.Std_Single:
                case ColumnClrType.Std_Double:
                case ColumnClrType.Std_Decimal:
                    result = "real";
                    break;
                case ColumnClrType.Std_Bytes:
                    result = "blob";
                    break;
                default:
                    throw new NotImplementedException("Не удалось определить тип колонки");
            }

            if (!column.IsNullable)
            {
                result += " not null";
            }

            return result;
        }

        /// <summary>
        /// The column type comes from the compile-time type T, not from the runtime type of the
        /// value, so the same boxed value can format differently depending on how it is passed.
        /// </summary>
        public static string GenerateColumnValue<T>(T value)
            => GenerateColumnValue(typeof(T).ToColumnClrType(), value);

        /// <summary>
        /// Turns a CLR value into an inline SQL literal for the given column type. Null becomes the
        /// keyword null whatever the type, and the unboxing casts throw InvalidCastException when
        /// the boxed value does not match clrType.
        /// </summary>
        public static string GenerateColumnValue(ColumnClrType clrType, object value)
        {
            if (value == null)
            {
                return "null";
            }

            switch (clrType)
            {
                // Booleans become 1 or 0 to fit the integer column type.
                case ColumnClrType.Std_Boolean: return (((bool)value) ? 1 : 0).ToString();
                case ColumnClrType.Std_Char: return $"'{((char)value).ToString().Replace("'", "''")}'";
                // Fractional seconds are dropped, so a time of 10:15:30.750 is written as
                // 10:15:30.
                case ColumnClrType.Std_DateTime: return $"'{ ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss")}'";
                // Goes through the value's string form, so either a Guid or a parseable Guid
                // string is accepted and rewritten in lowercase hyphenated form. Other strings
                // make Guid.Parse throw FormatException.
                case ColumnClrType.Std_Guid: return $"'{Guid.Parse(value.ToString())}'";
                // Stored as ticks; for example, one second becomes 10000000.
                case ColumnClrType.Std_TimeSpan: return ((TimeSpan)value).Ticks.ToString();
                // Single quotes are doubled inside the literal, so it's is written as 'it''s'.
                case ColumnClrType.Std_String: return $"'{value.ToString().Replace("'", "''")}'";
                case ColumnClrType.Std_Bytes: return $"'{value.ToString().Replace("'", "''")}'";
                case ColumnClrType.Std_Single:
                case ColumnClrType.Std_Double:
                // ToString follows the current culture, so a comma decimal separator is turned
                // into a dot and 1,5 becomes 1.5.
                case ColumnClrType.Std_Decimal: return value.ToString().Replace(',', '.');
                case ColumnClrType.Std_Byte:
                case ColumnClrType.Std_SByte:
                case ColumnClrType.Std_Int16:
                case ColumnClrType.Std_UInt16:
                case ColumnClrType.Std_Int32:
                case ColumnClrType.Std_UInt32:
                case ColumnClrType.Std_Int64:
                case ColumnClrType.Std_UInt64:
                    return value.ToString();
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Applies the same literal rules to a JSON token, chosen by the token's JSON type instead
        /// of a column type. GenerateDeletions uses it for row values. A null reference and a JSON
        /// null both give null.
        /// </summary>
        public static string GenerateColumnValue(JToken value)
        {
            if (value == null)
            {
                return "null";
            }

            switch (value.Type)
            {
                case JTokenType.None:
                case JTokenType.Null:
                case JTokenType.Undefined: return "null";
                case JTokenType.Object:
                case JTokenType.Constructor:
                case JTokenType.Comment:
                // Tokens with no scalar form are written as an empty string literal.
                case JTokenType.Raw: return "''";
                case JTokenType.String: return $"'{value.ToString().Replace("'", "''")}'";
                case JTokenType.Guid: return $"'{Guid.Parse(value.ToString())}'";
                case JTokenType.Date: return $"'{((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss")}'";
                case JTokenType.Boolean: return (((bool)value) ? 1 : 0).ToString();
                case JTokenType.TimeSpan: return ((TimeSpan)value).Ticks.ToString();
                case JTokenType.Array:
                case JTokenType.Property:
                // Arrays, properties and bytes are written as their JSON text, quoted and with
                // single quotes escaped.
                case JTokenType.Bytes: return $"'{value.ToString().Replace("'", "''")}'";
                case JTokenType.Integer:
                // Integer and float tokens both use culture-dependent ToString, with commas
                // replaced by dots.
                case JTokenType.Float: return value.ToString().Replace(',', '.');
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Gives the literal written in place of a primary-key column when filling the temp table:
        /// null for a nullable column, otherwise a zero-like value of the column's type.
        /// </summary>
        static string GenerateDefaultValue(TableColumn column)
        {
            if (column.IsNullable) return "null";

            switch (column.ClrType)
            {
                case ColumnClrType.Std_Boolean:
                case ColumnClrType.Std_Byte:
                case ColumnClrType.Std_SByte:
                case ColumnClrType.Std_Int16:
                case ColumnClrType.Std_UInt16:
                case ColumnClrType.Std_Int32:
                case ColumnClrType.Std_UInt32:
                case ColumnClrType.Std_Int64:
                case ColumnClrType.Std_UInt64:
                case ColumnClrType.Std_TimeSpan:
                case ColumnClrType.Std_Single:
                case ColumnClrType.Std_Double:
                case ColumnClrType.Std_Decimal: return 0.ToString();
                // A non-nullable char gets the NUL character inside quotes.
                case ColumnClrType.Std_Char: return $"'{'\0'}'";
                case ColumnClrType.Std_DateTime:
                case ColumnClrType.Std_String:
                // These types return a quoted empty string, so the values list keeps a literal
                // between the commas.
                case ColumnClrType.Std_Bytes: return "''";
                case ColumnClrType.Std_Guid: return new Guid().ToString();
                default:
                    throw new NotImplementedException("Не удалось определить тип колонки");
            }
        }

        /// <summary>
        /// Emits create temp table with every given column. A table with no batches yields nothing,
        /// and the other temp-table methods use the same guard, so a table gets all of its
        /// temp-table statements or none of them.
        /// </summary>
        public static void GenerateCreateTempTable(StringBuilder result, TableModel table, List<TableColumn> columns)
        {
            if (table.Batches.Count == 0)
            {
                return;
            }

            result
                .AppendLine("create temp table ").Append(QuoteIdentifier(table.GetFullTableName()));
            result.Append('(');
            for (int i = 0; i < columns.Count; i++)
            {
                if (i != 0)
                {
                    result.Append(',');
                }

                GenerateColumn(result, columns[i]);
            }

            result.Append(')').AppendLine(";");
        }

        /// <summary>
        /// Writes the batch rows into the temp table as multi-row inserts of up to
        /// SQLITE_MAX_VARIABLE_NUMBER rows each. Each data row holds values only for the
        /// non-primary-key columns, in column order, and primary-key columns get
        /// GenerateDefaultValue instead.
        /// </summary>
        public static void GenerateInsertsIntoTempTable(StringBuilder result, TableModel table, List<TableColumn> columns, List<List<object>> data)
        {
            if (table.Batches.Count == 0)
            {
                return;
            }

            // For example, 2000 rows give ceil(2000 / 999) = 3 statements, with offsets 0, 999 and
            // 1998 and row counts 999, 999 and 2. An empty data list gives no statement at all.
            var batchCount = (int)Math.Ceiling((double)data.Count / SQLITE_MAX_VARIABLE_NUMBER);
            for (int r = 0; r < batchCount; r++)
            {
                result.AppendLine().Append("insert into temp.").Append(QuoteIdentifier(table.GetFullTableName())).Append(" (");
                for (int i = 0; i < columns.Count; i++)
                {
                    if (i > 0)
                    {
                        result.Append(", ");
                    }

                    result.Append(QuoteIdentifier(columns[i].Name));
                }
                result.AppendLine(")").
                    AppendLine("values");

                int iOffset = r * SQLITE_MAX_VARIABLE_NUMBER;
                int max = Math.Min(SQLITE_MAX_VARIABLE_NUMBER, data.Count - iOffset);
                for (int i = 0; i < max; i++)
                {
                    result.Append('(');
                    // j indexes the data row and advances only for non-key columns; k counts the
                    // columns already written, so commas go between values.
                    int j = 0, k = 0;
                    foreach (var column in columns)
                    {
                        if (k++ > 0)
                        {
                            result.Append(',');
                        }

                        // With columns Id (non-nullable integer primary key), Name and Price, the
                        // data row ["a", 2.5] is written as (0,'a',2.5).
                        result.Append(column.Attributes.HasFlag(TableColumn.AttributeFlag.PrimaryKey) ? GenerateDefaultValue(column) : GenerateColumnValue(column.ClrType, data[iOffset + i][j++]));
                    }

                    // The last row of each chunk ends with ); so every chunk is a complete
                    // statement.
                    result.AppendLine(i + 1 < max ? ")," : ");");
                }
            }
        }

        /// <summary>
        /// Copies into main only those temp rows whose key is not yet there. The left join on the
        /// key columns leaves the d side null for rows with no match, and the where clause keeps
        /// just those rows.
        /// </summary>
        public static void GenerateInsertsFromTempTable(StringBuilder result, TableModel table, List<TableColumn> columns)
        {
            if (table.Batches.Count == 0)
            {
                return;
            }

            // Key columns come from IsKey. When none is flagged, the non-key column named ID (in
            // any case) becomes the key, and First throws InvalidOperationException if no such
            // column exists.
            var primaryKeyColumns = columns.Where(p => p.IsKey).ToList();
            var otherColumns = columns.Where(p => !p.IsKey).ToList();
            if (!primaryKeyColumns.Any())
            {
                primaryKeyColumns.Add(otherColumns.First(p => p.Name.ToUpper() == "ID"));
                otherColumns.RemoveAll(p => p.Name.ToUpper() == "ID");
            }
            if (!primaryKeyColumns.Any())
            {
                throw new InvalidOperationException();
            }
            // The null test uses the key column named ID if there is one, otherwise the first key
            // column.
            var sortColumn = primaryKeyColumns.Find(p => p.Name.Equals("ID", StringComparison.OrdinalIgnoreCase))?.Name ?? primaryKeyColumns[0].Name;

            result
                .Append("insert into main.").Append(QuoteIdentifier(table.GetFullTableName())).Append(" (");
            // The insert column list and the select list come from the same columns in the same
            // order, so values line up by position.
            for (int i = 0; i < columns.Count; i++)
            {
                if (i != 0)
                {
                    result.Append(",");
                }

                result.Append(QuoteIdentifier(columns[i].Name));
            }
            result.AppendLine(")")
                .Append("select ");
            for (int i = 0; i < columns.Count; i++)
            {
                if (i != 0)
                {
                    result.Append(",");
                }

                result.Append("s.").Append(QuoteIdentifier(columns[i].Name));
            }
            result.AppendLine()
                .Append("from temp.").Append(QuoteIdentifier(table.GetFullTableName())).AppendLine(" as s")
                .Append("left join main.").Append(QuoteIdentifier(table.GetFullTableName())).AppendLine(" as d on");
            GeneratePrimaryKeysConditions(result, primaryKeyColumns);
            result
                .Append("where d.").Append(QuoteIdentifier(sortColumn)).AppendLine(" is null;")
                .AppendLine();
        }

        /// <summary>
        /// Writes key equality conditions between alias d (main) and alias s (temp), one per line
        /// and joined by and; keys A and B give d."A" = s."A" followed by and d."B" = s."B". At
        /// least one column is needed, or the on or where clause is left empty.
        /// </summary>
        public static void GeneratePrimaryKeysConditions(StringBuilder result, List<TableColumn> columns)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                result
                    .Append("d.").Append(QuoteIdentifier(columns[i].Name)).Append(" = s.").Append(QuoteIdentifier(columns[i].Name)).AppendLine();
                if (i < columns.Count - 1)
                {
                    result
                        .Append(" and ");
                }
            }
        }

        /// <summary>
        /// Overwrites every non-key column of main rows that match a temp row on the key columns,
        /// using update ... from with the aliases d and s. Key columns are chosen the same way as
        /// in GenerateInsertsFromTempTable.
        /// </summary>
        public static void GenerateUpdatesFromTempTable(StringBuilder result, TableModel table, List<TableColumn> columns)
        {
            if (table.Batches.Count == 0)
            {
                return;
            }

            var primaryKeyColumns = columns.Where(p => p.IsKey).ToList();
            var otherColumns = columns.Where(p => !p.IsKey).ToList();
            if (!primaryKeyColumns.Any())
            {
                primaryKeyColumns.Add(otherColumns.First(p => p.Name.ToUpper() == "ID"));
                otherColumns.RemoveAll(p => p.Name.ToUpper() == "ID");
            }
            // With only key columns there is nothing to set, so no statement is emitted; an empty
            // set list would not be valid SQL.
            if (!otherColumns.Any())
            {
                return;
            }

            result
                .Append("update").Append(" main.").Append(QuoteIdentifier(table.GetFullTableName())).AppendLine(" as d")
                .AppendLine("set");
            for (int i = 0; i < otherColumns.Count; i++)
            {
                result
                    .Append(QuoteIdentifier(otherColumns[i].Name)).Append(" = s.").Append(QuoteIdentifier(otherColumns[i].Name));
                if (i < otherColumns.Count - 1)
                {
                    result
                        .AppendLine(",");
                }
            }
            result
                .AppendLine()
                .Append("from temp.").Append(QuoteIdentifier(table.GetFullTableName())).AppendLine(" as s")
                .AppendLine("where");
            GeneratePrimaryKeysConditions(result, primaryKeyColumns);
            result
                .AppendLine(";")
                .AppendLine();
        }

        /// <summary>
        /// Emits one delete per row that matches every property of the row by name and value; the
        /// row {"ID": 5, "Code": "x"} gives where "ID" = 5 and "Code" = 'x';. Unlike the temp-table
        /// methods, it ignores the batch count and only skips an empty list.
        /// </summary>
        public static void GenerateDeletions(StringBuilder result, TableModel table, List<JObject> deletedRows)
        {
            if (!deletedRows.Any())
            {
                return;
            }

            foreach (var row in deletedRows)
            {
                result
                    .Append("delete from main.").Append(QuoteIdentifier(table.GetFullTableName())).Append(" where ");
                // j tracks the property position, so the last condition ends the statement with ;
                // instead of and.
                int j = 0;
                foreach (var column in row)
                {
                    result.Append(QuoteIdentifier(column.Key)).Append(" = ").Append(GenerateColumnValue(column.Value));
                    if (j < row.Count - 1)
                    {
                        result.Append(" and ");
                    }
                    else
                    {
                        result.AppendLine(";");
                    }
                    ++j;
                }
            }
        }

        public static void GenerateDropTempTable(StringBuilder result, TableModel table)
        {
            if (table.Batches.Count == 0)
            {
                return;
            }

            // if exists keeps the drop from failing when the temp table is absent.
            result.Append("drop table if exists temp.").Append(QuoteIdentifier(table.GetFullTableName())).AppendLine(";").
                AppendLine();
        }

        /// <summary>
        /// Records in Settings_Catalogs the highest row id received for a catalog. Both literals go
        /// through the generic GenerateColumnValue overload.
        /// </summary>
        public static void GenerateUpdateCatalogInfo(StringBuilder result, Guid catalogId, long maxRowId)
        {
            result.Append("update").AppendLine(" Settings_Catalogs").
                AppendLine("set").Append("[MaxRowId] = ").AppendLine(GenerateColumnValue(maxRowId)).
                Append("where").Append(" [ID] = ").Append(GenerateColumnValue(catalogId)).AppendLine(";");
        }

        /// <summary>
        /// Adds one Settings_CatalogsHistory row per history entry in a single insert, all linked
        /// to catalogId. The order of each values tuple must match the listed column names.
        /// </summary>
        public static void GenerateInsertsIntoCatalogsHistory(StringBuilder result, Guid catalogId, List<BatchResponse.CatalogHistoryModel> history)
        {
            result.
                AppendLine("insert into Settings_CatalogsHistory([ID], [HistoryDate], [Description], [CatalogsID], [CNT], [IsInternal])").
                AppendLine("values");
            for (int i = 0; i < history.Count; i++)
            {
                result.Append('(').Append(GenerateColumnValue(history[i].Id)).Append(',').Append(GenerateColumnValue(history[i].Date)).Append(',').Append(GenerateColumnValue(history[i].Description)).Append(',').Append(GenerateColumnValue(catalogId)).Append(',').Append(GenerateColumnValue(history[i].Version)).Append(',').Append(GenerateColumnValue(history[i].IsInternal)).AppendLine(i + 1 < history.Count ? ")," : ");");
            }
            result.AppendLine();
        }

        public static void GenerateInsertsIntoSynchronizationsHistory(StringBuilder result, List<BatchResponse.CatalogHistoryModel> history)
        {
            // Captured once, so every row of this insert shares the same UTC timestamp.
            var now = DateTime.UtcNow;

            result
                .AppendLine("insert into Settings_SynchronizationsHistory([EventDate], [HistoryId])")
                .AppendLine("values");
            for (int i = 0; i < history.Count; i++)
            {
                // The DateTime type is passed explicitly, so now is formatted like other DateTime
                // literals.
                result
                    .Append('(').Append(GenerateColumnValue(ColumnClrType.Std_DateTime, now)).Append(',').Append(GenerateColumnValue(history[i].Id)).
                    AppendLine(i + 1 < history.Count ? ")," : ");");
            }
            result.AppendLine();
        }
    }
}
