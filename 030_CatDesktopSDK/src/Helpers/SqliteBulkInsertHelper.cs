/*
 * Inserts a sequence of objects into a SQLite table by reusing one INSERT command. Columns come by
 * reflection from T's properties whose type lies in the System namespace, sorted by name; each
 * column is named after its property and bound to a parameter named @ plus that name. The
 * parameters are created once, typed from the property type; then, for each item, their values are
 * overwritten and the command runs, so one statement runs per row. Guids are written as text, and
 * nulls become DBNull.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Cat.Desktop.SDK.Helpers
{
    public static class SqliteBulkInsertHelper
    {
        /// <summary>
        /// Property types outside the System namespace, such as classes or enums declared
        /// elsewhere, or List&lt;T&gt; from System.Collections.Generic, are left out entirely;
        /// sorting by name keeps the column order fixed.
        /// </summary>
        public static void Insert<T>(SqliteConnection connection, string tableName, IEnumerable<T> list, SqliteTransaction transaction = null)
        {
            using (var command = connection.CreateCommand())
            {
                // Получение свойств класса
                var properties = System.ComponentModel.TypeDescriptor.GetProperties(typeof(T)).Cast<System.ComponentModel.PropertyDescriptor>()
                    .Where(propertyInfo => propertyInfo.PropertyType.Namespace?.Equals("System") ?? false)
                    .OrderBy(p => p.Name)
                    .ToArray();
                command.CommandType = CommandType.Text;

                var columns = new System.Text.StringBuilder();
                var values = new System.Text.StringBuilder();

                // Создание параметров вставки
                foreach (var property in properties)
                {
                    // object-typed properties pass the namespace filter but are skipped here and
                    // again in the value loop; both loops must skip the same properties, because
                    // values are assigned by parameter name.
                    if (property.PropertyType.Name == "Object")
                        continue;

                    string propName = "@" + property.Name;
                    if (columns.Length > 0)
                    {
                        columns.Append(", " + property.Name);
                        values.Append(", " + propName);
                    }
                    else
                    {
                        columns.Append(property.Name);
                        values.Append(propName);
                    }

                    // Each remaining property needs a parameter from this switch, since the value
                    // loop looks it up by name; the SQLite type follows the CLR type name.
                    switch (property.PropertyType.Name)
                    {
                        // text parameters
                        case "Guid":
                        case "DateTime":
                        case "DateTimeOffset":
                        case "TimeSpan":
                        case "String":
                            // Guid and date/time values are bound as TEXT; Guid values are
                            // converted to strings in the value loop.
                            command.Parameters.Add(propName, SqliteType.Text);
                            break;
                        // integer parameters
                        case "Byte":
                        case "Int32":
                        case "Int16":
                        case "Int64":
                        case "Boolean":
                            // Boolean is bound as INTEGER, so it is stored as 0 or 1.
                            command.Parameters.Add(propName, SqliteType.Integer);
                            break;
                        // real parameters
                        case "Double":
                        case "Single":
                        case "Decimal":
                            // Decimal is bound as REAL, which SQLite stores as a double.
                            command.Parameters.Add(propName, SqliteType.Real);
                            break;
                        // Nullable`1 is the CLR name of Nullable<T>; the inner type chooses the
                        // SQLite type, e.g. DateTime? binds as TEXT and int? as INTEGER.
                        case "Nullable`1":
                            var genericArguments = property.PropertyType.GetGenericArguments();
                            if (genericArguments.Any())
                                switch (genericArguments[0].Name)
                                {
                                    // text parameters
                                    case "Guid":
                                    case "DateTime":
                                    case "DateTimeOffset":
                                    case "TimeSpan":
                                    case "String":
                                        command.Parameters.Add(propName, SqliteType.Text);
                                        break;
                                    // integer parameters
                                    case "Byte":
                                    case "Int32":
                                    case "Int16":
                                    case "Int64":
                                    case "Boolean":
                                        command.Parameters.Add(propName, SqliteType.Integer);
                                        break;
                                    // real parameters
                                    case "Double":
                                    case "Single":
                                    case "Decimal":
                                        command.Parameters.Add(propName, SqliteType.Real);
                                        break;
                                }
                            break;
                        default:
                            break;
                    }
                }

                // Создание SQL-запроса
                command.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName, columns.ToString(), values.ToString());
                // For RatesCountryIN this gives INSERT INTO t (CountryID, RateID) VALUES
                // (@CountryID, @RateID). A null transaction runs the inserts outside any
                // transaction; otherwise it must belong to this connection.
                command.Transaction = transaction;
                // The list is enumerated once, with one ExecuteNonQuery per item; an empty list
                // runs nothing. Without a transaction, each row commits on its own.
                foreach (var item in list)
                {
                    // Получение значений свойств объекта
                    foreach (var property in properties)
                    {
                        if (property.PropertyType.Name == "Object")
                            continue;

                        var value = property.GetValue(item);
                        // Guid and Guid? are written with ToString(), the hyphenated 36-character
                        // form, which is the same text GuidTypeHandler writes and parses.
                        if (property.PropertyType == typeof(Guid)
                            || (property.PropertyType.IsGenericType
                                && property.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>)
                                && property.PropertyType.GetGenericArguments()[0] == typeof(Guid)))
                        {
                            // A null value is bound as DBNull.Value, which is how a parameter is
                            // set to SQL NULL.
                            if (value != null)
                                command.Parameters["@" + property.Name].Value = value.ToString();
                            else
                                command.Parameters["@" + property.Name].Value = DBNull.Value;
                        }
                        else
                            command.Parameters["@" + property.Name].Value = value ?? DBNull.Value;
                    }

                    // Выполнение вставки
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
