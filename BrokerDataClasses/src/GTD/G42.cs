using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 42: цена товара.
    /// </summary>
    public class G42
    {
        public decimal Count { get; set; }
    }
}
