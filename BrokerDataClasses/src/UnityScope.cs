/*
 * Adapts a Unity container to the program's IContainer.
 */
using Unity;

namespace BrokerDataClasses
{
    /// <summary>
    /// IContainer над контейнером Unity.
    /// </summary>
    internal sealed class UnityScope : IContainer
    {
        private readonly IUnityContainer _container;

        public UnityScope(IUnityContainer container)
        {
            _container = container;
        }

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        public IContainer CreateScope()
        {
            // Each scope wraps a child container: registrations made in it stay local, and parent
            // registrations remain resolvable.
            return new UnityScope(_container.CreateChildContainer());
        }

        public void Dispose()
        {
            // Disposes the wrapped container, which for a scope is its child container.
            _container.Dispose();
        }
    }
}
