using BrokerDataClasses.Service;
using Unity;

namespace BrokerDataClasses
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Профили настроек пользователя по организациям. Один экземпляр профиля на программу: выбор,
        /// отложенный при входе (SignIn), читает окно переноса настроек через новый Resolve.
        /// </summary>
        private static void RegisterSettingsProfiles(IUnityContainer container)
        {
            container.RegisterType<IPropertyPresetService, PropertyPresetService>();
            container.RegisterSingleton<ISettingsProfileSync, SettingsProfileSync>();
        }
    }
}
