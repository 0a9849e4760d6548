using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class G50
    {
        /// <summary>ФИО лица, заполнившего ТД: фамилия, имя и отчество через пробел.</summary>
        [XmlIgnore]
        public string FillerFIO
        {
            get { return string.Join(" ", new[] { FillerSurname, FillerName, FillerMiddleName }.Where(s => !string.IsNullOrEmpty(s))); }
        }
    }
}
