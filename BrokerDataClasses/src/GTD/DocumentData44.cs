using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строка Document44: выбранный документ графы 44.
    /// </summary>
    public class DocumentData44 : SaveObject
    {
        public G44_Data Document { get; set; }
    }
}
