using System.Xml.Serialization;

namespace BrokerDataClasses.DTS
{
    public partial class DTS
    {
        /// <summary>
        /// Весь документ для столбца XMLProperties (строится BuilXmlProperties).
        /// </summary>
        [XmlIgnore]
        [Sector.Core.NeedSave]
        public string XMLProperties { get; set; }

        public string BuilXmlProperties()
        {
            XMLProperties = DocumentXml.Build(this);
            return XMLProperties;
        }

        /// <summary>
        /// Документ изменён после последнего сохранения (по XML последнего BuilXmlProperties).
        /// </summary>
        public bool isNeedSave()
        {
            return DocumentXml.IsChanged(this);
        }
    }
}
