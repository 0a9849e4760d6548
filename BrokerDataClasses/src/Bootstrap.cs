/*
 * Builds one Unity root container when the type initializes, with the user, token, AI, cloud and
 * settings-profile services. It exposes that root through a UnityScope as Container and lets the
 * host program add its own registrations to the same root.
 */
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
    public static partial class Bootstrap
    {
        private static readonly IUnityContainer Root = CreateRoot();

        public static IContainer Container { get; } = new UnityScope(Root);

        public static void RegisterDependecies(Action<IUnityContainer> register)
        {
            // The callback receives the root itself, so what it registers resolves through
            // Container.
            register(Root);
        }

        /// <summary>
        /// Регистрирует IMapper с профилями AutoMapper этой сборки (профилей DTO облака -> документ в репозитории нет).
        /// </summary>
        public static void RegisterMapper()
        {
            // Nothing resolves IMapper until this runs. It collects every AutoMapper profile
            // declared in this assembly.
            var configuration = new AutoMapper.MapperConfiguration(cfg => cfg.AddMaps(typeof(Bootstrap).Assembly));
            Root.RegisterInstance<AutoMapper.IMapper>(configuration.CreateMapper());
        }

        private static IUnityContainer CreateRoot()
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterType<ILegacyUserService, LegacyUserService>();
            container.RegisterType<IRemoteUserService, RemoteUserService>();
            container.RegisterType<IAiDosClient, AiDosClient>();
            container.RegisterType<IAccessTokenProviderService, AccessTokenProviderService>();
            RegisterCloudServices(container);
            RegisterSettingsProfiles(container);
            return container;
        }
    }
}
