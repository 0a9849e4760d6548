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

        /// <summary>
        /// Код особенности сделки (второй подраздел графы).
        /// </summary>
        public string Name { get; set; }
    }
}
