using System.Collections.Generic;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Строка гр.47 в снимке: ключ (вид платежа#номер) и значения полей строкой.
    /// </summary>
    public class G47LineSnapshot
    {
        public string Key { get; set; }

        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();
    }
}
