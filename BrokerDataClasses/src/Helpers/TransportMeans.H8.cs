using System.Xml.Serialization;

namespace BrokerDataClasses
{
    /// <summary>
    /// В XML декларации бывают и эти транспортные средства (графа 55), и транзитные (графы 18, 21):
    /// у этого типа своё имя типа XML; элементы свойств называются как прежде.
    /// </summary>
    [XmlType("TransportMeansBox")]
    public partial class TransportMeans
    {
    }
}
