using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 22: валюта и общая сумма по счёту.
    /// </summary>
    public partial class G22
    {
        public CodeInfo Currency { get; set; } = new CodeInfo();

        public decimal Count { get; set; }
    }
}
