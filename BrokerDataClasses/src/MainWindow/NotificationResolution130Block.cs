using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Блок уведомления к 130-му решению: товары одного подпункта п. 6.
    /// </summary>
    public class NotificationResolution130Block
    {
        /// <summary>
        /// Буква подпункта (а, б, ... л).
        /// </summary>
        public string Subpoint { get; set; }

        public List<NotificationResolution130Goods> Goods { get; set; } = new List<NotificationResolution130Goods>();
    }
}
