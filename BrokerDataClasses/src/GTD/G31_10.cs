using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31.10: диапазоны кодов маркировки.
    /// </summary>
    public class G31_10
    {
        public bool MarkingCodeTypeFlag { get; set; }

        public List<CIMRange> CIM { get; set; } = new List<CIMRange>();

        /// <summary>
        /// Диапазон кодов маркировки (первый и последний код).
        /// </summary>
        public class CIMRange
        {
            public string First { get; set; }

            public string Second { get; set; }
        }
    }
}
