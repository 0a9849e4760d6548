using System;
using BrokerDataClasses.AiDos;
using BrokerDataClasses.Personalization;
using BrokerDataClasses.Service;
using Unity;

namespace BrokerDataClasses
{
    /// <summary>
    /// Службы программы: базовые регистрируются здесь, программа добавляет свои через RegisterDependecies.
    /// </summary>
    public static class Bootstrap
    {
        private static readonly IUnityContainer Root = CreateRoot();

        public static IContainer Container { get; } = new UnityScope(Root);

        public static void RegisterDependecies(Action<IUnityContainer> register)
        {
            register(Root);
        }

        private static IUnityContainer CreateRoot()
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterType<ILegacyUserService, LegacyUserService>();
            container.RegisterType<IRemoteUserService, RemoteUserService>();
            container.RegisterType<IAiDosClient, AiDosClient>();
            return container;
        }
    }
}
