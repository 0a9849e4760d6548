/*
 * Stores and reads name/value pairs in the SQL Server table [dbo].[DB_PROPERTY], opening a fresh
 * connection from the given connection string on each call. SetValue writes by counting rows with
 * the name and then issuing an update or an insert on that same connection. GetValue reads a
 * single value back.
 */
using System;
using Microsoft.Data.Sqlite;
using System.Data.SqlClient;

namespace Cat.Desktop.SDK.Helpers
{
    public static class DbProperties
    {
        public static void SetValue(string name, string value, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                bool ex;
                using (SqlCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = @"select count([Name]) from [dbo].[DB_PROPERTY] where [Name]=@Name";
                    cmd.Parameters.AddWithValue("@Name", name);

                    // COUNT returns an int in SQL Server, so the unboxing cast matches. Any count
                    // above zero picks the update, which changes every row that has this name.
                    ex = ((int)cmd.ExecuteScalar()) > 0;
                }

                if (ex)
                {
                    using (SqlCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = @"update [dbo].[DB_PROPERTY] set [Value]=@Value where [Name]=@Name";
                        cmd.Parameters.AddWithValue("@Value", value);
                        cmd.Parameters.AddWithValue("@Name", name);
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (SqlCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = @"insert [dbo].[DB_PROPERTY]([Name],[Value]) values(@Name, @Value)";
                        cmd.Parameters.AddWithValue("@Name", name);
                        cmd.Parameters.AddWithValue("@Value", value);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        public static string GetValue(string name, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                using (SqlCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = @"select [Value] from [dbo].[DB_PROPERTY] where [Name]=@Name";
                    cmd.Parameters.AddWithValue("@Name", name);
                    object value = cmd.ExecuteScalar();
                    if (value == DBNull.Value)
                    {
                        return null;
                    }
                    // ExecuteScalar gives null when no row matches, and casting null to string
                    // yields null. A missing name and a NULL value therefore both come back as
                    // null; if several rows match, the first row's value is returned.
                    return (string)value;
                }
            }
        }
    }
}
