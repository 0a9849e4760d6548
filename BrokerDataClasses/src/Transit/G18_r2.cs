using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графы 18/21 ТД по решению 2: транспортные средства.
    /// </summary>
    public class G18_r2 : SaveObject
    {
        public BindingList<TransportMeans_r2> List { get; set; } = new BindingList<TransportMeans_r2>();

        /// <summary>
        /// Удаляет пустые транспортные средства.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (TransportMeans_r2 means in List.Where(m => m.IsEmpty()).ToList())
            {
                List.Remove(means);
            }
        }
    }
}
