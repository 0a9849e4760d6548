using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 40: предшествующие документы.
    /// </summary>
    public class G40
    {
        public List<DocG40> List { get; set; } = new List<DocG40>();
    }
}
