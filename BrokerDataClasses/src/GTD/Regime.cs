using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Таможенная процедура документа.
    /// </summary>
    public partial class Regime
    {
        public Direction Direction { get; set; }

        public string RegimeCode { get; set; }

        public string Feature { get; set; }
    }
}
