using System;

namespace BrokerDataClasses
{
    public partial class DateCalculateChangingEventArgs
    {
        /// <summary>
        /// Дата расчёта до смены.
        /// </summary>
        public DateTime OldDate { get; set; }
    }
}
