/*
 * Writes a DTS as its property XML, appended to the caller's StringBuilder, and loads it back from
 * an XML node's inner XML; building the XML also refreshes XMLProperties.
 */
using System.Text;
using System.Xml;

namespace BrokerDataClasses.DTS
{
    public partial class DTS
    {
        /// <summary>
        /// Форма ДТС (1 - ДТС-1).
        /// </summary>
        [Sector.Core.NeedSave]
        public int Method { get; set; }

        public void DoSerialize(StringBuilder text)
        {
            text.Append(BuilXmlProperties());
        }

        public void LoadFromXmlNode(XmlNode node)
        {
            DocumentXml.Load(this, node.InnerXml);
        }
    }
}
