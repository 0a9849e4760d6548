using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графы 18/21 ТД: транспортные средства.
    /// </summary>
    public partial class G18 : SaveObject
    {
        public BindingList<TransportMeans> List { get; set; } = new BindingList<TransportMeans>();

        /// <summary>Способ перевозки: позиция в списке, считая с 1 ("" - не выбран).</summary>
        public string MethodTransport { get; set; }

        public string NameObject { get; set; }

        /// <summary>Код вида транспорта.</summary>
        public string TransportModeCode { get; set; }

        /// <summary>Количество транспортных средств.</summary>
        public int TransportMeansQuantiry { get; set; }

        /// <summary>
        /// Удаляет пустые транспортные средства.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (TransportMeans means in List.Where(m => m.IsEmpty).ToList())
            {
                List.Remove(means);
            }
        }
    }
}
