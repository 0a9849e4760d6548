using System.Linq;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// Сведения КДТ/КТС, которые показывает её главная страница (KDTKTS_Main) сверх граф ДТ.
    /// </summary>
    public partial class KDTKTS
    {
        /// <summary>
        /// Номер КДТ (поле "№ КДТ" главной страницы).
        /// </summary>
        public int KDTKTSNumber { get; set; }

        /// <summary>
        /// Графа 12 до корректировки: сумма таможенных стоимостей товаров (гр. 45) до корректировки.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public decimal G12Prev
        {
            get { return Goodys.OfType<KDTKTSGoody>().Sum(g => g.G45Prev); }
        }
    }
}
