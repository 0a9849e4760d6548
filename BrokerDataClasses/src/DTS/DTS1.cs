using Sector.Core;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Декларация таможенной стоимости, форма ДТС-1; G5 - документы графы 5.
    /// </summary>
    public partial class DTS1 : DTS
    {
        public G44 G5 { get; set; } = new G44();

        /// <summary>
        /// ДТ, к которой составлена ДТС.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public GTD fdt { get; set; }
    }
}
