/*
 * Keeps the reloading records of box 55 in a change-notifying list that starts empty.
 */
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 55: перегрузки.
    /// </summary>
    public class G55 : SaveObject
    {
        public BindingList<G55_Data> List { get; set; } = new BindingList<G55_Data>();
    }
}
