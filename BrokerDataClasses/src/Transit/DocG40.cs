using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Предшествующий документ графы 40 ТД: вид (TD, DT, WD...), код таможенного органа, номер.
    /// </summary>
    public class DocG40 : SaveObject
    {
        public string PrevDocCod { get; set; }

        public string CodeCustom { get; set; }

        public string DocNumber { get; set; }
    }
}
