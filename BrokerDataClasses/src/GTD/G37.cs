using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 37: процедура (G37_1), предшествующая процедура (G37_2), оба кода вместе (G37_12).
    /// </summary>
    public partial class G37
    {
        public string G37_1 { get; set; }

        public string G37_2 { get; set; }

        public string G37_12
        {
            get { return G37_1 + G37_2; }
        }
    }
}
