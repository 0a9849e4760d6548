using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Подраздел 31.12 графы 31 (упаковка): текст подраздела, как он выводится в графе.
    /// </summary>
    public class G31_12 : SaveObject
    {
        public string StringValue { get; set; }
    }
}
