using System;
using BrokerDataClasses.DeclarationSyncAudit.Enums;

namespace BrokerDataClasses.DeclarationSyncAudit.Models
{
    /// <summary>
    /// Запись журнала синхронизации: когда и откуда.
    /// </summary>
    public partial class DeclarationAuditModel
    {
        public DateTime EventDate { get; set; }

        public DeclarationAuditSource Source { get; set; }
    }
}
