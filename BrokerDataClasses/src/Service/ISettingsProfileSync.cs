using System;
using System.Threading.Tasks;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Профили настроек пользователя в организации: вход, выбор источника для переноса настроек.
    /// </summary>
    public interface ISettingsProfileSync
    {
        /// <summary>
        /// После входа ещё не решено, откуда брать настройки.
        /// </summary>
        bool IsChoicePending { get; }

        Task<SettingsSources> GetSources();

        void KeepCurrentSettings();

        Task Transfer(SettingsSource source);

        Task<bool> SignIn(Guid userId, string bin, bool isFirstSignIn, bool isOffline);
    }
}
