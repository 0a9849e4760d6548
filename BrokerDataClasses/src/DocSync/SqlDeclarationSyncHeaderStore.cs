/*
 * Stores each declaration's sync flags as columns of its GTD row in the local SQL Server database.
 * Read maps one row to a DeclarationSyncHeader, and Write updates a single flag column chosen from
 * a fixed set. Both methods do the database work inside Task.Run, so the caller awaits a
 * thread-pool task.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Sector.Core;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Признаки синхронизации в таблице GTD локальной базы.
    /// </summary>
    public class SqlDeclarationSyncHeaderStore : IDeclarationSyncHeaderStore
    {
        /// <summary>
        /// Only these seven names can reach the bracketed column in Write's UPDATE text, because
        /// the column name is put into the SQL text rather than passed as a parameter.
        /// </summary>
        private static readonly HashSet<string> Columns = new HashSet<string>
        {
            "DocumentCloudVersion", "SyncDocumentCloudVersion", "SyncDocumentCloudDateModified",
            "IsLocalChangedOnly", "IsCloudOnly", "SyncStatus", "OwnerBIN"
        };

        public Task<DeclarationSyncHeader> Read(Guid id)
        {
            return Task.Run(() =>
            {
                const string sql = @"select NumID, DocumentCloudVersion, SyncDocumentCloudVersion, SyncDocumentCloudDateModified,
IsLocalChangedOnly, IsCloudOnly, SyncStatus, DateModified from GTD where ID = @ID";
                using (var cmd = new SqlCommand(sql, MSSQLUtils.Connection))
                {
                    cmd.Parameters.AddWithValue("@ID", id);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        // When no GTD row has this ID, the result is null rather than a header
                        // with ExistsLocally false.
                        if (!reader.Read())
                        {
                            return null;
                        }
                        // NumID is trimmed, and the three nullable columns map to null; the other
                        // columns are read directly as non-null values.
                        return new DeclarationSyncHeader
                        {
                            Id = id,
                            ExistsLocally = true,
                            NumId = reader.IsDBNull(0) ? null : reader.GetString(0).Trim(),
                            DocumentCloudVersion = reader.GetInt32(1),
                            SyncDocumentCloudVersion = reader.GetInt32(2),
                            SyncDocumentCloudDateModified = reader.IsDBNull(3) ? (DateTime?)null : reader.GetDateTime(3),
                            IsLocalChangedOnly = reader.GetBoolean(4),
                            IsCloudOnly = reader.GetBoolean(5),
                            SyncStatus = (CloudSyncStatus)reader.GetInt32(6),
                            DateModified = reader.IsDBNull(7) ? (DateTime?)null : reader.GetDateTime(7)
                        };
                    }
                }
            });
        }

        public Task Write(Guid id, string column, object value)
        {
            // The name check throws from Write itself, before any task is created, so the caller
            // gets the ArgumentException synchronously and not from the awaited task.
            if (!Columns.Contains(column))
            {
                throw new ArgumentException("Неизвестный признак синхронизации: " + column, nameof(column));
            }
            // A null value is sent as DBNull.Value, which writes SQL NULL to the column.
            return Task.Run(() => MSSQLUtils.ExecuteNonQuery($"update GTD set [{column}] = @Value where ID = @ID",
                new Dictionary<string, object> { { "@Value", value ?? DBNull.Value }, { "@ID", id } }));
        }
    }
}
