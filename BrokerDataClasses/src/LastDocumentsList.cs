/*
 * Loads and stores one kind's recent-document list in [LastDocuments] over MSSQLUtils.Connection.
 * Record calls Load, changes the list in memory through Put, then calls Save. Save rewrites the
 * whole kind: it deletes every row with that DocType, then inserts the current items one by one in
 * list order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Последние документы одного вида (таблица [LastDocuments]: ID, DocType, Name, Detail).
    /// </summary>
    public partial class LastDocumentsList : List<LastDocuments>
    {
        /// <summary>
        /// Заменяет содержимое записями вида docType.
        /// </summary>
        public void Load(int docType)
        {
            // Clearing first means the list ends up holding only rows of docType, with nothing
            // left over from an earlier load.
            Clear();
            using (SqlCommand command = new SqlCommand("select [ID], [Name], [Detail] from [LastDocuments] where [DocType] = @type", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@type", docType);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // ID is read by ordinal. Name and Detail are read by column name with "as
                        // string", so a NULL column becomes null.
                        Add(new LastDocuments
                        {
                            ID = reader.GetGuid(0),
                            Name = reader["Name"] as string,
                            Detail = reader["Detail"] as string
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Записывает содержимое как последние документы вида docType вместо прежних.
        /// </summary>
        public void Save(int docType)
        {
            // All rows of this kind are deleted before inserting, so items that Put dropped past
            // MaxCount leave the table too.
            using (SqlCommand command = new SqlCommand("delete from [LastDocuments] where [DocType] = @type", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@type", docType);
                command.ExecuteNonQuery();
            }
            foreach (LastDocuments document in this)
            {
                using (SqlCommand command = new SqlCommand("insert into [LastDocuments] ([ID], [DocType], [Name], [Detail]) values (@id, @type, @name, @detail)", MSSQLUtils.Connection))
                {
                    command.Parameters.AddWithValue("@id", document.ID);
                    command.Parameters.AddWithValue("@type", docType);
                    // A null Name or Detail is sent as DBNull, which is how SQL receives NULL for
                    // a parameter.
                    command.Parameters.AddWithValue("@name", (object)document.Name ?? DBNull.Value);
                    command.Parameters.AddWithValue("@detail", (object)document.Detail ?? DBNull.Value);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
