using System;
using System.Collections.Generic;

namespace BrokerDataClasses.Reports
{
    /// <summary>
    /// Декларации, не попавшие в отчёт, и сообщение пользователю о них.
    /// </summary>
    public class ReportSkippedDocuments
    {
        public List<Guid> DocumentIds { get; } = new List<Guid>();

        public string Message { get; set; }
    }
}
