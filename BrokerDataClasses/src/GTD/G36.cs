using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 36: преференции по пошлине, акцизу и НДС.
    /// </summary>
    public class G36
    {
        public G36Item Duty { get; set; } = new G36Item();

        public G36Item Excise { get; set; } = new G36Item();

        public G36Item NDS { get; set; } = new G36Item();
    }
}
