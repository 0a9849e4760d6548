using System.Collections.Generic;
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ссылки на документы графы 44: строки (List) и документы, из которых они выбираются (Documents).
    /// </summary>
    public class Document44 : SaveObject
    {
        public BindingList<DocumentData44> List { get; set; } = new BindingList<DocumentData44>();

        public List<G44_Data> Documents { get; set; } = new List<G44_Data>();
    }
}
