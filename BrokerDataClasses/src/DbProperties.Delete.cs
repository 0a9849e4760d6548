/*
 * Removes a DB_PROPERTY setting by name with a parameterised delete, on a new connection built
 * from the shared connection string.
 */
using System.Data.SqlClient;

namespace BrokerDataClasses
{
    public static partial class DbProperties
    {
        /// <summary>
        /// Удаляет настройку name из DB_PROPERTY (её GetValue снова вернёт null).
        /// </summary>
        public static void Delete(string name)
        {
            using (SqlConnection connection = new SqlConnection(Sector.Core.MSSQLUtils.ConnectionString))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("delete from [dbo].[DB_PROPERTY] where [Name] = @Name", connection))
                {
                    command.Parameters.AddWithValue("@Name", name);
                    // For a name with no row, the delete affects zero rows and raises no error.
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
