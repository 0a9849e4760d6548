namespace BrokerDataClasses.DeclarationSyncAudit.Models
{
    /// <summary>
    /// Запись журнала вместе с состояниями до и после.
    /// </summary>
    public class DeclarationAuditAggregateModel
    {
        public DeclarationAuditModel Audit { get; set; }

        public DeclarationAuditStateModel FromState { get; set; }

        public DeclarationAuditStateModel ToState { get; set; }
    }
}
