/*
 * Keeps one static SqlConnection for all Repository methods, set by InitConnection; every query
 * runs on it, so InitConnection has to succeed first. IsLoginExist checks whether a login is
 * taken, and CreatUser and Update share AddParameters, whose parameter names fit both statements.
 */
using System;
using System.Data.SqlClient;
using UsersMGR.Model;

namespace UsersMGR.Repository
{
    /// <summary>
    /// Users of the SQL Server table users, over the module's own connection (InitConnection).
    /// </summary>
    public static partial class Repository
    {
        private static SqlConnection _connection;

        public static bool InitConnection(string connectionString)
        {
            try
            {
                // The new connection is opened before the old one is touched, so a failed open
                // leaves the previous connection in place.
                var connection = new SqlConnection(connectionString);
                connection.Open();
                _connection?.Dispose();
                _connection = connection;
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a bad string or an unreachable server, gives false instead
                // of an exception.
                return false;
            }
        }

        /// <summary>
        /// Whether another user (not the one with id userId, when given) has this login.
        /// </summary>
        public static bool IsLoginExist(string login, string userId)
        {
            // An empty login counts as free without running a query, so this works even with no
            // connection.
            if (String.IsNullOrEmpty(login))
                return false;
            using (var cmd = new SqlCommand("select count(*) from users where Login = @Login", _connection))
            {
                cmd.Parameters.AddWithValue("@Login", login);
                if (!String.IsNullOrEmpty(userId))
                {
                    // When editing, the user's own row is excluded; userId must parse as a Guid,
                    // or the Guid constructor throws FormatException.
                    cmd.CommandText += " and ID <> @ID";
                    cmd.Parameters.AddWithValue("@ID", new Guid(userId));
                }
                return (int)cmd.ExecuteScalar() > 0;
            }
        }

        public static void CreatUser(User user)
        {
            using (var cmd = new SqlCommand("insert into users (ID, name, Login, password, blocked, RoleId, Comment, IsRemote) " +
                "values (@ID, @Name, @Login, @Password, @Blocked, @RoleId, @Comment, @IsRemote)", _connection))
            {
                AddParameters(cmd, user);
                cmd.ExecuteNonQuery();
            }
        }

        public static void Update(User user)
        {
            if (user == null)
                return;
            using (var cmd = new SqlCommand("update users set name = @Name, Login = @Login, password = @Password, blocked = @Blocked, " +
                "RoleId = @RoleId, Comment = @Comment, IsRemote = @IsRemote where ID = @ID", _connection))
            {
                // Here @ID is the key of the where clause, while the insert stores it as the new
                // row's ID.
                AddParameters(cmd, user);
                cmd.ExecuteNonQuery();
            }
        }

        private static void AddParameters(SqlCommand cmd, User user)
        {
            cmd.Parameters.AddWithValue("@ID", user.Id);
            cmd.Parameters.AddWithValue("@Name", user.Name);
            // A parameter whose value is null is not sent and the command fails, so nullable
            // columns get DBNull.Value.
            cmd.Parameters.AddWithValue("@Login", (object)user.Login ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@Password", (object)user.Password ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@Blocked", user.Isblocked);
            cmd.Parameters.AddWithValue("@RoleId", user.Role);
            cmd.Parameters.AddWithValue("@Comment", (object)user.Comment ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@IsRemote", user.IsRemote);
        }
    }
}
