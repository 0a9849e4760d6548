using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Товар в снимке: номер, поля, которые меняет расчёт гр.47, и строки гр.47.
    /// </summary>
    public class G47GoodySnapshot
    {
        public int GoodyNum { get; set; }

        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();

        public List<G47LineSnapshot> Lines { get; } = new List<G47LineSnapshot>();
    }
}
