using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31.2 ДТ (редактор eGoodsPacking): части грузового места, индивидуальная упаковка, поддоны.
    /// </summary>
    public partial class GoodsPacking
    {
        /// <summary>Количество частей в отдельном грузовом месте.</summary>
        public int PakagePartQuantity { get; set; }

        /// <summary>Вид упаковки частей грузового места.</summary>
        public string VidPakage { get; set; }

        /// <summary>Код вида упаковки (товар в упаковке или без неё).</summary>
        public string CodeVidPakage { get; set; }

        /// <summary>Сведения об индивидуальной упаковке товаров.</summary>
        public BindingList<PackingInformation> UnitPackList { get; set; } = new BindingList<PackingInformation>();

        /// <summary>Сведения о поддонах и паллетах.</summary>
        public BindingList<PackingInformation> PalleteInformationList { get; set; } = new BindingList<PackingInformation>();

        /// <summary>Индивидуальная упаковка одной строкой: «код - количество» через «; ».</summary>
        public string UnitPackListStr
        {
            get { return JoinPacking(UnitPackList); }
        }

        /// <summary>Поддоны одной строкой: «код - количество» через «; ».</summary>
        public string PalleteInformationListStr
        {
            get { return JoinPacking(PalleteInformationList); }
        }

        private static string JoinPacking(BindingList<PackingInformation> list)
        {
            return string.Join("; ", list.Where(p => !p.IsEmpty).Select(p => p.Quantity > 0 ? p.Code + " - " + p.Quantity : p.Code));
        }
    }
}
