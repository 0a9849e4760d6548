using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 24: характер сделки.
    /// </summary>
    public class G24
    {
        public string Code { get; set; }
    }
}
