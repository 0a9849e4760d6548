/*
 * Maps each row of users to a User over the shared _connection, which InitConnection must have
 * opened first.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using UsersMGR.Model;

namespace UsersMGR.Repository
{
    public static partial class Repository
    {
        /// <summary>
        /// Every user of table users, by login.
        /// </summary>
        public static List<User> GetUsers()
        {
            var users = new List<User>();
            // Columns below are read by name, except ID, which is read as ordinal 0 of this select
            // list.
            using (var cmd = new SqlCommand("select ID, name, Login, password, blocked, RoleId, Comment, IsRemote from users order by Login", _connection))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // NULL in blocked or IsRemote reads as false and NULL in RoleId as 0; NULL
                    // strings become null through as, and Comment loses its trailing spaces.
                    users.Add(new User
                    {
                        Id = reader.GetGuid(0),
                        Name = reader["name"] as string,
                        Login = reader["Login"] as string,
                        Password = reader["password"] as string,
                        Isblocked = reader["blocked"] != DBNull.Value && Convert.ToBoolean(reader["blocked"]),
                        Role = reader["RoleId"] == DBNull.Value ? 0 : Convert.ToInt32(reader["RoleId"]),
                        Comment = (reader["Comment"] as string)?.TrimEnd(),
                        IsRemote = reader["IsRemote"] != DBNull.Value && Convert.ToBoolean(reader["IsRemote"])
                    });
                }
            }
            return users;
        }
    }
}
