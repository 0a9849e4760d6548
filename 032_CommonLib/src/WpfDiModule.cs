using BrokerDataClasses.Service.Dialogs;
using CommonLib.Services;
using CommonLib.Services.Dialogs;
using Unity;
using Unity.Lifetime;

namespace CommonLib
{
    /// <summary>
    /// Службы интерфейса WPF в контейнере программы: окно-владелец диалогов и диалоги.
    /// </summary>
    public static class WpfDiModule
    {
        public static void RegisterServices(IUnityContainer container)
        {
            container.RegisterType<IActiveWindowProvider, ActiveWindowService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDialogService, WpfDialogService>(new ContainerControlledLifetimeManager());
        }
    }
}
