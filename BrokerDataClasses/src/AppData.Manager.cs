using System;
using System.Data.SqlClient;

namespace BrokerDataClasses
{
    /// <summary>
    /// Что запускающая программа (025_Manager) сообщает модулям и спрашивает у общих данных.
    /// </summary>
    public static partial class AppData
    {
        /// <summary>
        /// Программа запущена из лаунчера обновлений (а не напрямую).
        /// </summary>
        public static bool IsStartingFromLauncher { get; set; }

        /// <summary>
        /// Ключ реестра экземпляра, переданный лаунчером.
        /// </summary>
        public static string RegistryKeyFromLauncher { get; set; }

        /// <summary>
        /// Строка подключения SQLite к образу справочников CatalogsImageFullPath.
        /// </summary>
        public static string CatalogsConnectionString
        {
            get { return "Data Source=" + CatalogsImageFullPath + ";Read Only=True"; }
        }

        /// <summary>
        /// Роль администратора в users.RoleId.
        /// </summary>
        private const int AdminRoleId = 1;

        /// <summary>
        /// Вошедший пользователь — администратор (ему доступно управление пользователями).
        /// </summary>
        public static bool IsUserinRoleAdmin()
        {
            using (SqlCommand command = new SqlCommand("select [RoleId] from [users] where [ID] = @id", Connection))
            {
                command.Parameters.AddWithValue("@id", UserID);
                object role = command.ExecuteScalar();
                return role != null && role != DBNull.Value && Convert.ToInt32(role) == AdminRoleId;
            }
        }

        public static partial class Properties
        {
            public static partial class SaveProperty
            {
                /// <summary>
                /// Сколько дней хранятся резервные копии (*.xd3) в PathToReservCopy; старшие удаляются при запуске.
                /// </summary>
                public static int DaysKeepingofReservCopy { get; set; } = 30;
            }
        }
    }
}
