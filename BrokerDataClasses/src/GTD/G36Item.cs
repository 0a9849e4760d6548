using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Часть графы 36: код преференции и коэффициент.
    /// </summary>
    public class g36Item
    {
        public string Code { get; set; }

        public decimal Koef { get; set; }
    }
}
