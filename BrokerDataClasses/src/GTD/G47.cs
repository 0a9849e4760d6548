using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 47: расчёт платежей товара.
    /// </summary>
    public class G47
    {
        public bool IsCombineDutyAdvalor { get; set; }

        public List<G47Item> List { get; set; } = new List<G47Item>();
    }
}
