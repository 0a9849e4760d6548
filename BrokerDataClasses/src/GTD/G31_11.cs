using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Подраздел 31.11 графы 31 (сведения о товарах СТЗ и описание товара): текст подраздела, как он выводится в графе.
    /// </summary>
    public class G31_11 : SaveObject
    {
        public string StringValue { get; set; }
    }
}
