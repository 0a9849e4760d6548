/*
 * Keeps the graph 52 rows in a BindingList so bound editors see additions and removals.
 */
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 52 ТД: гарантии.
    /// </summary>
    public partial class G52List : SaveObject
    {
        public BindingList<G52> List { get; set; } = new BindingList<G52>();
    }
}
