using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 29: таможенные органы (код, наименование, страна).
    /// </summary>
    public class G29 : SaveObject
    {
        public G29(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public BindingList<TOItem> List { get; set; } = new BindingList<TOItem>();
    }
}
