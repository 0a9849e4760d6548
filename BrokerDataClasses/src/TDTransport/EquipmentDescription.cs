/*
 * Holds one spare part or equipment row with a name and a GoodsQuantity. OperatingEquipment uses
 * IsEmpty both to build its text and to drop rows.
 */
using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Строка перечня запасных частей и оборудования: наименование и количество с единицей.
    /// </summary>
    public class EquipmentDescription : SaveObject
    {
        private string fName;

        public EquipmentDescription()
        {
        }

        public EquipmentDescription(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string Name
        {
            get { return fName; }
            set { fName = value; DoPropertyChanged(nameof(Name)); }
        }

        public GoodsQuantity Quantity { get; set; } = new GoodsQuantity();

        public bool IsEmpty()
        {
            // Returns true only when there is no name and the quantity is zero. A row with a name
            // but zero quantity is kept.
            return string.IsNullOrEmpty(Name) && Quantity.QuantityGoods == 0;
        }
    }
}
