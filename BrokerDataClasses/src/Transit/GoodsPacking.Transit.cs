using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class GoodsPacking
    {
        /// <summary>Код вида упаковки ("1" - без упаковки).</summary>
        public string PackageTypeCode { get; set; }

        /// <summary>Количество грузовых мест.</summary>
        public int PackageQuantity { get; set; }

        /// <summary>Сведения об упаковке (правятся в панели GoodsPackInfo).</summary>
        public BindingList<PackingInformation> PackingInformationList { get; set; } = new BindingList<PackingInformation>();

        /// <summary>Выбранные виды упаковки одной строкой: «код - количество» через «; ».</summary>
        public string ChoiseInformationListStr
        {
            get
            {
                return string.Join("; ", PackingInformationList.Where(p => !p.IsEmpty)
                    .Select(p => p.Quantity > 0 ? p.Code + " - " + p.Quantity : p.Code));
            }
        }
    }
}
