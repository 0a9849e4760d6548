using System;
using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Смена даты расчёта документа: NewDate - новая дата; Cancel отменяет смену.
    /// </summary>
    public partial class DateCalculateChangingEventArgs : CancelEventArgs
    {
        public DateCalculateChangingEventArgs(DateTime newDate)
        {
            NewDate = newDate;
        }

        public DateTime NewDate { get; }
    }
}
