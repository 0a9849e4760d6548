using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BrokerDataClasses;

namespace Broker.GTD.R2.G31Components.ViewModels
{
    /// <summary>
    /// Backs the box 31.11 (STZ) panel: the box number shown in its title and the box 40 documents
    /// of the item, numbered from 1 in their list order.
    /// </summary>
    public class Eg31_11_STZ_R2ViewModel
    {
        public Eg31_11_STZ_R2ViewModel(IEnumerable<DocG40> docs, string boxNumber)
        {
            BoxNumber = boxNumber;
            Docs = new BindingList<VisibleDocG40ViewModel>(
                docs.Select((doc, index) => new VisibleDocG40ViewModel(doc, index + 1)).ToList());
        }

        /// <summary>Номер графы ("31" или номер, которым её заменяют).</summary>
        public string BoxNumber { get; }

        public BindingList<VisibleDocG40ViewModel> Docs { get; }
    }
}
