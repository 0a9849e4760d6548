/*
 * Holds a snapshot of a declaration's sync fields taken before or after an audit event, together
 * with a failure's message and stack trace. StateType says which kind of state the row describes.
 */
using System;
using BrokerDataClasses.DeclarationSyncAudit.Enums;
using BrokerDataClasses.DocSync;

namespace BrokerDataClasses.DeclarationSyncAudit.Models
{
    /// <summary>
    /// Состояние декларации до или после события журнала синхронизации.
    /// </summary>
    public class DeclarationAuditStateModel
    {
        public DeclarationAuditStateType StateType { get; set; }

        public string StateDescription { get; set; }

        public DeclarationSyncState LastSyncState { get; set; }

        public string DeclarationNumId { get; set; }

        public CloudSyncStatus SyncStatus { get; set; }

        /// <summary>
        /// Same name as the GTD field that CloudService sets to the version the cloud returned
        /// after a save or load.
        /// </summary>
        public int DocumentCloudVersion { get; set; }

        public int SyncDocumentCloudVersion { get; set; }

        public bool IsLocalChangedOnly { get; set; }

        public bool IsCloudOnly { get; set; }

        public DateTime? DateModified { get; set; }

        public DateTime? SyncDocumentCloudDateModified { get; set; }

        public string ExceptionMessage { get; set; }

        public string ExceptionStackTrace { get; set; }
    }
}
