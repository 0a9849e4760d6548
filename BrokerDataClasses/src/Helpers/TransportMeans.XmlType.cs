using System.Xml.Serialization;

namespace BrokerDataClasses
{
    /// <summary>
    /// В XML расчёта гарантии (PGC с его ДТ) бывают и эти транспортные средства (графы 18, 21, 55 ДТ), и
    /// транзитные (графы 18, 21 PGC): у этого типа своё имя типа XML; элементы называются как прежде.
    /// </summary>
    [XmlType("TransportMeansBox")]
    public partial class TransportMeans
    {
    }
}
