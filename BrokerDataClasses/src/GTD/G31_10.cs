using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31.10: диапазоны кодов маркировки.
    /// </summary>
    public partial class G31_10
    {
        private bool fMarkingCodeTypeFlag;

        /// <summary>
        /// Признак вида кода маркировки; его изменение (не повтор того же значения) - правка графы 31 товара.
        /// </summary>
        public bool MarkingCodeTypeFlag
        {
            get { return fMarkingCodeTypeFlag; }
            set
            {
                if (fMarkingCodeTypeFlag == value)
                    return;
                fMarkingCodeTypeFlag = value;
                (MainObject?.MainObject as GTDGoody)?.DoG31Changed();
            }
        }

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
