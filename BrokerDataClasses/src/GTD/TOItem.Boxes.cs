using System.Xml.Serialization;
namespace BrokerDataClasses
{
    public partial class TOItem
    {
        /// <summary>
        /// Код таможенного органа (CodeTO) под именем записи справочника.
        /// </summary>
        [XmlIgnore]
        public string Code
        {
            get { return CodeTO; }
            set { CodeTO = value; }
        }
    }
}
