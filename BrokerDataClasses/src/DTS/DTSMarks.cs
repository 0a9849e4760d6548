using System;
using Sector.Core;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Отметки таможни на ДТС (графа А): таможенный орган, дата и номер.
    /// </summary>
    public class DTSMarks : SaveObject
    {
        public string TO { get; set; }

        public DateTime Date { get; set; }

        public string Num { get; set; }
    }
}
