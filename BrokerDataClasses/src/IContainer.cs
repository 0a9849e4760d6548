using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Контейнер служб программы (или его дочерняя область).
    /// </summary>
    public interface IContainer : IDisposable
    {
        T Resolve<T>();

        IContainer CreateScope();
    }
}
