using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Set while boxes are copied to many goods items: the raw-material cost message is not shown.
        /// </summary>
        [XmlIgnore]
        public bool DontShowStoimSir { get; set; }

        /// <summary>
        /// The document is open for viewing only: saving is switched off (the creation of declarations is blocked).
        /// </summary>
        [XmlIgnore]
        public bool IsSaveDisabled { get; set; }
    }
}
