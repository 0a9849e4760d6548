using System;
using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// Корректировка таможенной стоимости (КТС).
    /// </summary>
    public partial class KTS2 : SaveObject
    {
        public DateTime DateCalculate { get; set; }

        public List<KTSGoody2> Goodys { get; set; } = new List<KTSGoody2>();

        public List<KTSGoody2> ListGoodys { get; set; } = new List<KTSGoody2>();
    }
}
