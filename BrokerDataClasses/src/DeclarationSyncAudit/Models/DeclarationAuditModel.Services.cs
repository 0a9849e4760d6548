using System;

namespace BrokerDataClasses.DeclarationSyncAudit.Models
{
    public partial class DeclarationAuditModel
    {
        /// <summary>
        /// Декларация, к которой относится событие.
        /// </summary>
        public Guid DeclarationId { get; set; }
    }
}
