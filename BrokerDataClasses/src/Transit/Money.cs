using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Сумма в валюте (графа 22 ТД): код валюты и сумма.
    /// </summary>
    public partial class Money : SaveObject
    {
        public CodeInfo Currency { get; set; } = new CodeInfo();

        public decimal Count { get; set; }
    }
}
