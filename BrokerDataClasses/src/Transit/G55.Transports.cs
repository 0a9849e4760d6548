using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class G55
    {
        /// <summary>Первая и вторая перегрузки (две колонки графы 55 на форме); пустая строка, если перегрузки нет.</summary>
        [XmlIgnore]
        public G55_Data Transport1
        {
            get { return List.Count > 0 ? List[0] : new G55_Data(); }
        }

        [XmlIgnore]
        public G55_Data Transport2
        {
            get { return List.Count > 1 ? List[1] : new G55_Data(); }
        }
    }
}
