using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using STS.Info;

namespace BrokerDataClasses
{
    /// <summary>
    /// Общие данные программы: лицензии (ключи) рабочих мест, вошедший пользователь, соединение с БД.
    /// </summary>
    public static partial class AppData
    {
        /// <summary>
        /// Версия ключа, с которой работает программа; ключ старше неё не актуален.
        /// </summary>
        private static readonly Version RequiredKeyVersion = new Version(3, 15);

        /// <summary>
        /// Ключи (профили лицензий) рабочих мест, доступные для входа.
        /// </summary>
        public static List<KeyInfo> Keys { get; } = new List<KeyInfo>();

        /// <summary>
        /// Ключ выбранного рабочего места; null, пока рабочее место не выбрано.
        /// </summary>
        public static KeyInfo ActiveKey { get; set; }

        /// <summary>
        /// Номер рабочего места активного ключа; пустая строка без ключа.
        /// </summary>
        public static string ActiveKeyNum => ActiveKey?.Key?.Workplace ?? string.Empty;

        public static Version KeyVersion { get; set; }

        public static bool IsActualKeyVersion => KeyVersion != null && KeyVersion >= RequiredKeyVersion;

        public static SqlConnection Connection => Sector.Core.MSSQLUtils.Connection;

        public static Guid UserID { get; private set; }

        public static string UserName { get; private set; }

        public static void SetKeys(List<KeyInfo> keys)
        {
            Keys.Clear();
            if (keys != null)
            {
                Keys.AddRange(keys);
            }
        }

        public static void SetUser(Guid userId, string userName)
        {
            UserID = userId;
            UserName = userName;
            PropertiesData.Load();
        }

        /// <summary>
        /// База подписана по образцу 2014 года: в DB_PROPERTY есть запись DBSign2014.
        /// </summary>
        public static bool IsDBSign2014()
        {
            using (SqlCommand command = new SqlCommand("select count(*) from [DB_PROPERTY] where [Name] = @name", Connection))
            {
                command.Parameters.AddWithValue("@name", "DBSign2014");
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }
    }
}
