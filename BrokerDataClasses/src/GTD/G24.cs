using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 24: характер сделки.
    /// </summary>
    public partial class G24
    {
        public string Code { get; set; }
    }
}
