/*
 * Reads the TNVED tree catalogue from dbo.TnvedTree as it stood on a given date. Each call opens
 * its own connection from the stored string and closes it, so the service holds no other state.
 * Every code query shares the ActualOnDate condition; single-value lookups go through Scalar,
 * which adds only the parameters it is given.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using GoodsInfo.Domain;

namespace GoodsInfo
{
    /// <summary>
    /// Справочник ТН ВЭД (dbo.TnvedTree) на дату: строка действует, когда StartDate &lt;= дата
    /// и EndDate пуста или &gt;= дата.
    /// </summary>
    public class TnvedService
    {
        /// <summary>
        /// A row with a null StartDate never matches, since the comparison is unknown; a null
        /// EndDate means open-ended.
        /// </summary>
        private const string ActualOnDate = "@date >= [StartDate] and (@date <= [EndDate] or [EndDate] is null)";

        private readonly string connectionString;

        public TnvedService(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Все строки дерева, действующие на дату, в порядке показа.
        /// </summary>
        public List<TnvedTree> GetTnvedTree(DateTime date)
        {
            var list = new List<TnvedTree>();
            using (var connection = new SqlConnection(connectionString))
            using (var command = connection.CreateCommand())
            {
                // Rows come in display order, with Code breaking ties.
                command.CommandText = "select [ID], [Code], [TreeName], [Name], [Is10], [Parent], [ViewOrder] from [dbo].[TnvedTree] where "
                                      + ActualOnDate + " order by [ViewOrder], [Code]";
                command.Parameters.AddWithValue("@date", date);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each row becomes a TnvedTree: null text columns become null, a null Is10
                        // false, and a null Parent or ViewOrder 0, so ParentId is 0 for such rows.
                        list.Add(new TnvedTree
                                 {
                                     ID = Convert.ToInt32(reader["ID"]),
                                     Code = reader["Code"] as string,
                                     TreeName = reader["TreeName"] as string,
                                     Name = reader["Name"] as string,
                                     Is10 = reader["Is10"] != DBNull.Value && Convert.ToBoolean(reader["Is10"]),
                                     Parent = reader["Parent"] == DBNull.Value ? 0 : Convert.ToInt32(reader["Parent"]),
                                     ViewOrder = reader["ViewOrder"] == DBNull.Value ? 0 : Convert.ToInt32(reader["ViewOrder"])
                                 });
                    }
                }
            }
            return list;
        }

        public bool IsCodeExist(string code, DateTime date)
        {
            // The code is trimmed in Scalar; several rows valid on the date still count as a
            // single yes.
            return Convert.ToInt32(Scalar("select count(*) from [dbo].[TnvedTree] where [Code] = @code and " + ActualOnDate, code, date)) > 0;
        }

        /// <summary>
        /// Наименование кода на дату; null, если кода нет.
        /// </summary>
        public string GetNameByCode(string code, DateTime date)
        {
            // When several rows are valid on the date, the one with the latest StartDate wins; no
            // row and a null Name both give null through the as cast.
            return Scalar("select top 1 [Name] from [dbo].[TnvedTree] where [Code] = @code and " + ActualOnDate + " order by [StartDate] desc", code, date) as string;
        }

        /// <summary>
        /// Версия справочников базы; 0, если функция ничего не вернула.
        /// </summary>
        public int GetDBVersion()
        {
            var value = Scalar("select [dbo].[GetCatalogsVersion]()", null, null);
            // The catalogue version is read through a database function; null or DBNull becomes 0.
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        private object Scalar(string sql, string code, DateTime? date)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                // Parameters are added only when given, so the query in GetDBVersion, which has
                // none, runs without them.
                if (code != null)
                {
                    command.Parameters.AddWithValue("@code", code.Trim());
                }
                if (date.HasValue)
                {
                    command.Parameters.AddWithValue("@date", date.Value);
                }
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
