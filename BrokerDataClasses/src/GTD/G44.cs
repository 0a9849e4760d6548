using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 44: документы товара.
    /// </summary>
    public partial class G44
    {
        public List<G44_Data> List { get; set; } = new List<G44_Data>();
    }
}
