using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 43: метод определения таможенной стоимости.
    /// </summary>
    public partial class G43 : Sector.Core.SaveObject
    {
        public string CodePlase { get; set; }
    }
}
