using System.Threading.Tasks;
using BrokerDataClasses.DeclarationSyncAudit.Enums;
using BrokerDataClasses.DeclarationSyncAudit.Models;

namespace BrokerDataClasses.DeclarationSyncAudit
{
    public partial interface IDeclarationAuditService
    {
        /// <summary>
        /// Записывает событие журнала.
        /// </summary>
        Task SaveEntry(DeclarationAuditAggregateModel entry);

        /// <summary>
        /// Источник события журнала для действия сохранения.
        /// </summary>
        DeclarationAuditSource DeclarationSaveActionToSource(DeclarationSaveAction action);
    }
}
