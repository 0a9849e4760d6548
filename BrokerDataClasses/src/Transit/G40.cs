using System.Collections.Generic;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 40 ТД: предшествующие документы.
    /// </summary>
    public partial class G40 : Sector.Core.SaveObject
    {
        public List<DocG40> List { get; set; } = new List<DocG40>();
    }
}
