using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31.10: диапазоны кодов маркировки.
    /// </summary>
    public partial class G31_10
    {
        public bool MarkingCodeTypeFlag { get; set; }

        public System.ComponentModel.BindingList<CIMRange> CIM { get; set; } = new System.ComponentModel.BindingList<CIMRange>();

        /// <summary>
        /// Диапазон кодов маркировки (первый и последний код).
        /// </summary>
        public partial class CIMRange
        {
            public string First { get; set; }

            public string Second { get; set; }
        }
    }
}
