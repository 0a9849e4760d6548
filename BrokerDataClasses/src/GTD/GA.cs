using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа А: дата декларации.
    /// </summary>
    public partial class GA
    {
        public DateTime Date { get; set; }
    }
}
