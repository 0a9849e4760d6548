namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Источник настроек для переноса.
    /// </summary>
    public class SettingsSource
    {
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Пользователь старой формы входа (логин и пароль).
        /// </summary>
        public bool IsLegacyUser { get; set; }
    }
}
