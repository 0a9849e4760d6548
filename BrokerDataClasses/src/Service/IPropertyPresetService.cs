using System;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Наборы настроек пользователя в организации.
    /// </summary>
    public interface IPropertyPresetService
    {
        /// <summary>
        /// Готовит набор настроек пользователя в организации; Item2 — набор создан впервые.
        /// </summary>
        Tuple<Guid, bool> InitForOrganization(Guid userId, string bin, string name);
    }
}
