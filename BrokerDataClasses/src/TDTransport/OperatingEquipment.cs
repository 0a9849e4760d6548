using System.Collections.ObjectModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Графа 10: есть ли на борту запасные части и оборудование, и их перечень.
    /// </summary>
    public class OperatingEquipment : SaveObject
    {
        private bool fGoodsSign;

        public OperatingEquipment()
        {
        }

        public OperatingEquipment(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public bool GoodsSign
        {
            get { return fGoodsSign; }
            set { fGoodsSign = value; DoPropertyChanged(nameof(GoodsSign)); DoPropertyChanged(nameof(StringValue)); }
        }

        public ObservableCollection<EquipmentDescription> EquipmentDescriptionList { get; set; } = new ObservableCollection<EquipmentDescription>();

        /// <summary>
        /// Текст графы: перечень наименований через запятую.
        /// </summary>
        public string StringValue
        {
            get { return string.Join(", ", EquipmentDescriptionList.Where(d => !d.IsEmpty()).Select(d => d.Name)); }
            set { }
        }

        /// <summary>
        /// Убирает пустые строки перечня.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (var d in EquipmentDescriptionList.Where(d => d.IsEmpty()).ToList())
                EquipmentDescriptionList.Remove(d);
        }
    }
}
