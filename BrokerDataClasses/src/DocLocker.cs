using System;
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Блокировка документов, открытых для правки: строка таблицы [DocLock] на документ держит
    /// пользователя и компьютер, открывшие его. Другой пользователь или компьютер документ не
    /// откроет и не удалит, пока блокировку не снимут (Close).
    /// </summary>
    public static partial class DocLocker
    {
        /// <summary>
        /// Блокирует документ за текущим пользователем на этом компьютере. Ложь, если документ
        /// занят другим; тогда userName и computerName называют держателя.
        /// </summary>
        public static bool Open(Guid id, DocumentType type, out string userName, out string computerName)
        {
            if (IsLockedByOther(id, type, out userName, out computerName))
            {
                return false;
            }
            using (SqlCommand command = new SqlCommand(
                "delete from [DocLock] where [DocID] = @id and [DocType] = @type; " +
                "insert into [DocLock] ([DocID], [DocType], [UserID], [UserName], [ComputerName], [LockDate]) values (@id, @type, @userId, @userName, @computer, getdate())",
                MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.Parameters.AddWithValue("@type", (int)type);
                command.Parameters.AddWithValue("@userId", AppData.UserID);
                command.Parameters.AddWithValue("@userName", AppData.UserName ?? string.Empty);
                command.Parameters.AddWithValue("@computer", Environment.MachineName);
                command.ExecuteNonQuery();
            }
            return true;
        }

        /// <summary>
        /// Снимает блокировку, поставленную этим компьютером.
        /// </summary>
        public static void Close(Guid id, DocumentType type)
        {
            using (SqlCommand command = new SqlCommand(
                "delete from [DocLock] where [DocID] = @id and [DocType] = @type and [ComputerName] = @computer",
                MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.Parameters.AddWithValue("@type", (int)type);
                command.Parameters.AddWithValue("@computer", Environment.MachineName);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Можно ли удалить документ: ложь, если он открыт другим (держатель — в out-параметрах).
        /// </summary>
        public static bool Delete(Guid id, DocumentType type, out string userName, out string computerName)
        {
            return !IsLockedByOther(id, type, out userName, out computerName);
        }

        private static bool IsLockedByOther(Guid id, DocumentType type, out string userName, out string computerName)
        {
            userName = null;
            computerName = null;
            using (SqlCommand command = new SqlCommand(
                "select [UserID], [UserName], [ComputerName] from [DocLock] where [DocID] = @id and [DocType] = @type",
                MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.Parameters.AddWithValue("@type", (int)type);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string computer = reader["ComputerName"] as string;
                        bool mine = reader["UserID"] is Guid user && user == AppData.UserID &&
                            string.Equals(computer, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
                        if (!mine)
                        {
                            userName = reader["UserName"] as string;
                            computerName = computer;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
