using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 55 ТД: перегрузки (строки G55_Data).
    /// </summary>
    public partial class G55 : SaveObject
    {
        public BindingList<G55_Data> List { get; set; } = new BindingList<G55_Data>();
    }
}
