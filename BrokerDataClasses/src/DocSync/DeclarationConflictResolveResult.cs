using System;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Итог разрешения конфликта: облачная копия осталась под прежним ID, локальные изменения - новой декларацией.
    /// </summary>
    public class DeclarationConflictResolveResult
    {
        public Guid LocalId { get; set; }

        public string LocalNumId { get; set; }

        public DateTime? LocalDateModified { get; set; }

        public Guid CloudId { get; set; }

        public string CloudNumId { get; set; }

        public DateTime? CloudDateModified { get; set; }
    }
}
