using System.Collections.ObjectModel;

namespace BrokerDataClasses.Transit
{
    public partial class G50
    {
        /// <summary>Телефоны лица, заполнившего ТД.</summary>
        public ObservableCollection<string> FillerContactPhone { get; set; } = new ObservableCollection<string>();
    }
}
