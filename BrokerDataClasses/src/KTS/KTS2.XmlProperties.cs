using System.Xml.Serialization;

namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// XML документа, построенный последним BuilXmlProperties (столбец XmlProperties).
        /// </summary>
        [XmlIgnore]
        public string XMLProperties
        {
            get { return xmlProperties; }
        }
    }
}
