/*
 * Trash statements use a {0} table placeholder and an @id key. Execute fills in the table name and
 * runs the statement.
 */
using System;
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Запросы корзины (восстановление и окончательное удаление документов) с ключом документа @id.
    /// </summary>
    internal static partial class TrashSql
    {
        public const string Recover = "update [{0}] set [IsDeleted] = 0, [DeleteDate] = null where [ID] = @id";

        /// <summary>
        /// Also removes the row from LastDocuments, so the recent-documents list no longer points
        /// at it.
        /// </summary>
        public const string Delete = "delete from [{0}] where [ID] = @id; delete from [LastDocuments] where [ID] = @id";

        public static void Execute(string sql, string table, Guid id)
        {
            // The table name is inserted by string.Format, not passed as a parameter. The command
            // uses the shared MSSQLUtils.Connection, which must already be open for
            // ExecuteNonQuery.
            using (SqlCommand command = new SqlCommand(string.Format(sql, table), MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.ExecuteNonQuery();
            }
        }
    }
}
