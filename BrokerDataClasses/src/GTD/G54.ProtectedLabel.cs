using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class G54
    {
        /// <summary>
        /// Код защищённой метки, с которым пришла загруженная электронная копия (ставит
        /// GTDService.ImportElCopy).
        /// </summary>
        [XmlIgnore]
        public string ImportProtectedLabelCode { get; set; }
    }
}
