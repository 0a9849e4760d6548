using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 20 ТД по решению 2: средства таможенной идентификации.
    /// </summary>
    public class G20 : SaveObject
    {
        public BindingList<IdentifierMeans> List { get; set; } = new BindingList<IdentifierMeans>();

        /// <summary>
        /// Удаляет пустые строки.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (IdentifierMeans item in List.Where(m => m.IsEmpty()).ToList())
            {
                List.Remove(item);
            }
        }
    }
}
