namespace BrokerDataClasses
{
    /// <summary>
    /// Общие данные программы: сборка и справочники (образ SQLite).
    /// </summary>
    public static partial class AppData
    {
        public static BuildType BuildType { get; set; }

        /// <summary>
        /// Идёт синхронизация справочников в этой программе.
        /// </summary>
        public static bool IsCatalogsUpdating { get; set; }

        /// <summary>
        /// Файл образа справочников, с которым работает программа.
        /// </summary>
        public static string CatalogsImageFullPath { get; set; }

        /// <summary>
        /// Версия структуры, под которую собран образ справочников в работе.
        /// </summary>
        public static int CatalogsImageStructVersion { get; set; }

        /// <summary>
        /// Версия структуры справочников, записанная в базе данных (SqliteDbStructVer); 0 — не записана.
        /// </summary>
        public static int GetSqliteDbStructVersion()
        {
            string value = DbProperties.GetValue("SqliteDbStructVer");
            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value);
        }

        /// <summary>
        /// Синхронизация справочников разрешена лицензией активного ключа.
        /// </summary>
        public static bool IsCatSyncEnabled()
        {
            return ActiveKey != null && ActiveKey.IsAllowCatSync;
        }
    }
}
