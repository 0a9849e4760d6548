using System;

namespace BrokerDataClasses.ExpresDT
{
    public partial class ExpresDT
    {
        /// <summary>
        /// Просьба к экранам перепривязаться к данным документа.
        /// </summary>
        public event EventHandler ResetBindingExpresDT;
    }
}
