namespace BrokerDataClasses
{
    /// <summary>
    /// Настройки базы данных программы (таблица DB_PROPERTY) через её соединение.
    /// </summary>
    public static partial class DbProperties
    {
        public static string GetValue(string name)
        {
            return Cat.Desktop.SDK.Helpers.DbProperties.GetValue(name, Sector.Core.MSSQLUtils.ConnectionString);
        }

        public static void SetValue(string name, string value)
        {
            Cat.Desktop.SDK.Helpers.DbProperties.SetValue(name, value, Sector.Core.MSSQLUtils.ConnectionString);
        }
    }
}
