using System.ComponentModel;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Графа 47 корректировки: строки до корректировки (PreviousList), после неё (List) и строки
    /// результата в порядке показа (ResultList).
    /// </summary>
    public class G47Kdt : G47
    {
        public G47Kdt()
        {
            ResultListSync.Follow(List, ResultList);
        }

        public G47Kdt(SaveObject mainObject) : this()
        {
            MainObject = mainObject;
        }

        public BindingList<G47Item> PreviousList { get; set; } = new BindingList<G47Item>();

        [XmlIgnore]
        public BindingList<G47Item> ResultList { get; set; } = new BindingList<G47Item>();
    }
}
