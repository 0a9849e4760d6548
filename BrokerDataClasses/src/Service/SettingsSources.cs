using System.Collections.Generic;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Откуда можно перенести настройки: другие организации пользователя и пользователи этого компьютера.
    /// </summary>
    public class SettingsSources
    {
        public List<SettingsSource> OtherOrganizations { get; } = new List<SettingsSource>();

        public List<SettingsSource> ComputerUsers { get; } = new List<SettingsSource>();
    }
}
