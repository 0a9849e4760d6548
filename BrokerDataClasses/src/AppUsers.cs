using System;
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Пользователи программы (таблица users).
    /// </summary>
    public static class AppUsers
    {
        /// <summary>
        /// Имя пользователя с ключом userId; пустая строка, если такого нет.
        /// </summary>
        public static string GetUserName(Guid userId)
        {
            using (SqlCommand command = new SqlCommand("select [Name] from [users] where [ID] = @id", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", userId);
                return command.ExecuteScalar() as string ?? string.Empty;
            }
        }
    }
}
