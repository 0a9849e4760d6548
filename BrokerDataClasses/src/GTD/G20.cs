using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 20: условия поставки.
    /// </summary>
    public partial class G20
    {
        public string Code { get; set; }
    }
}
