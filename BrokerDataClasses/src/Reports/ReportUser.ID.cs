using System;

namespace BrokerDataClasses.Reports
{
    public partial class ReportUser
    {
        /// <summary>
        /// ID пользователя (таблица users).
        /// </summary>
        public Guid ID { get; set; }
    }
}
