using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrokerDataClasses.DeclarationSyncAudit.Models;

namespace BrokerDataClasses.DeclarationSyncAudit
{
    /// <summary>
    /// Журнал аудита синхронизации деклараций.
    /// </summary>
    public partial interface IDeclarationAuditService
    {
        /// <summary>
        /// Удаляет устаревшие записи журнала.
        /// </summary>
        Task ClearOldEntries();

        /// <summary>
        /// Записи журнала по декларации, в порядке событий.
        /// </summary>
        Task<IEnumerable<DeclarationAuditAggregateModel>> GetEntries(Guid declarationId);
    }
}
