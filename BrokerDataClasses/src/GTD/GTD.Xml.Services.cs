using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Весь документ для столбца XmlProperties (строится BuildXmlProperties).
        /// </summary>
        [XmlIgnore]
        [Sector.Core.NeedSave]
        public string XmlProperties { get; set; }

        public string BuildXmlProperties()
        {
            XmlProperties = DocumentXml.Build(this);
            System.IO.File.WriteAllText(TempFileSave, XmlProperties, new System.Text.UTF8Encoding(true));
            return XmlProperties;
        }

        /// <summary>
        /// Документ изменён после последнего сохранения (по XML последнего BuildXmlProperties).
        /// </summary>
        public bool IsNeedSave()
        {
            return DocumentXml.IsChanged(this);
        }
    }
}
