using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class G55_r2
    {
        /// <summary>Первая и вторая перегрузки (две колонки графы 55 на форме); пустая строка, если перегрузки нет.</summary>
        [XmlIgnore]
        public TranshipmentDetailsType Transport1
        {
            get { return List.Count > 0 ? List[0] : new TranshipmentDetailsType(); }
        }

        [XmlIgnore]
        public TranshipmentDetailsType Transport2
        {
            get { return List.Count > 1 ? List[1] : new TranshipmentDetailsType(); }
        }
    }
}
