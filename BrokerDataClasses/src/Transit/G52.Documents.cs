using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    public partial class G52
    {
        /// <summary>Текст строки графы 52: код и наименование меры.</summary>
        [XmlIgnore]
        public string StringValue
        {
            get { return TDText.Join(MeasureCode.Code, MeasureCode.Name); }
        }
    }
}
