using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Подраздел 31.15 графы 31 (акцизные марки): текст подраздела, как он выводится в графе.
    /// </summary>
    public class G31_15 : SaveObject
    {
        public string StringValue { get; set; }
    }
}
