using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 53: таможенные органы и страны назначения.
    /// </summary>
    public class G53 : SaveObject
    {
        public BindingList<TOItem> List { get; set; } = new BindingList<TOItem>();
    }
}
