using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Большая ДТ: ее XML строят заново перед сохранением, а память освобождают сразу после закрытия.
        /// </summary>
        [XmlIgnore]
        public bool IsLargeDoc { get; set; }
    }
}
