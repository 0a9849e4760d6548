using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 55 ТД по решению 2: перегрузки.
    /// </summary>
    public partial class G55_r2 : SaveObject
    {
        public BindingList<TranshipmentDetailsType> List { get; set; } = new BindingList<TranshipmentDetailsType>();

        /// <summary>
        /// Удаляет пустые перегрузки.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (TranshipmentDetailsType item in List.Where(m => m.IsEmpty()).ToList())
            {
                List.Remove(item);
            }
        }
    }
}
