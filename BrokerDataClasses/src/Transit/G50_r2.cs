using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 50 ТД по решению 2: перевозчики.
    /// </summary>
    public class G50_r2 : SaveObject
    {
        public List<CarrierDetailsType> CarrierDetails { get; set; } = new List<CarrierDetailsType>();

        /// <summary>
        /// Удаляет пустых представителей и пустых перевозчиков.
        /// </summary>
        public void ClearEmpty()
        {
            CarrierDetails.RemoveAll(c => c.ClearEmpty());
        }
    }
}
