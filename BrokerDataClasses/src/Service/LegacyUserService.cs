/*
 * Reads every non-null login from the users table, sorted by the server, on a thread-pool task so
 * the caller can await it instead of blocking on the query.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Логины пользователей из таблицы users, по алфавиту.
    /// </summary>
    public class LegacyUserService : ILegacyUserService
    {
        public Task<IEnumerable<string>> GetLegacyUsersAsync()
        {
            return Task.Run<IEnumerable<string>>(() =>
            {
                List<string> users = new List<string>();
                // Skipping null logins keeps GetString(0) from meeting a DBNull; an empty table
                // gives an empty list.
                using (SqlCommand command = new SqlCommand("select Login from users where Login is not null order by Login", AppData.Connection))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        users.Add(reader.GetString(0));
                    }
                }
                return users;
            });
        }
    }
}
