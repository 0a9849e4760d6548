using System;
using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 36: преференции по пошлине, акцизу и НДС.
    /// </summary>
    public partial class G36 : SaveObject
    {
        public g36Item Tax { get; set; } = new g36Item();

        public g36Item Duty { get; set; } = new g36Item();

        public g36Item Excise { get; set; } = new g36Item();

        public g36Item NDS { get; set; } = new g36Item();
    }
}
