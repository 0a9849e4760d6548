using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Часть графы 36: код преференции и коэффициент.
    /// </summary>
    public partial class g36Item
    {
        public g36Item()
        {
        }

        /// <summary>A part of the given box 36 (null for a free-standing pick).</summary>
        public g36Item(G36 aOwner)
        {
            Owner = aOwner;
        }

        public G36 Owner { get; }

        public string Code { get; set; }

        public decimal Koef { get; set; }

        /// <summary>
        /// Часть графы меняется пересчетом: ее изменения не вызывают нового пересчета.
        /// </summary>
        public bool IsChanging { get; set; }
    }
}
