/*
 * Provides the DTS-2 document's constructors and its XML text. The owner constructor sets
 * MainObject, and DoSerialize rebuilds XMLProperties from the current state before appending it.
 */
using System.Text;
using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    public partial class DTSout_CUType
    {
        public DTSout_CUType()
        {
        }

        public DTSout_CUType(SaveObject owner)
            : this()
        {
            MainObject = owner;
        }

        /// <summary>
        /// Весь документ для столбца XMLProperties.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [NeedSave]
        public string XMLProperties { get; set; }

        public void DoSerialize(StringBuilder text)
        {
            // The XML is rebuilt on every call, so the stored column matches the appended text.
            XMLProperties = DocumentXml.Build(this);
            text.Append(XMLProperties);
        }
    }
}
