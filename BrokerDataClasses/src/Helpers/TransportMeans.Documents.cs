using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class TransportMeans
    {
        public TransportMeans()
        {
        }

        /// <summary>Транспортное средство документа mainObject (декларации на транспорт).</summary>
        public TransportMeans(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>Документ, которому принадлежит транспортное средство.</summary>
        [XmlIgnore]
        public SaveObject MainObject { get; set; }
    }
}
