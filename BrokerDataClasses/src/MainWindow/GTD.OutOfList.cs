using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// IDs of the total goods (of the list of goods) chosen to be taken out of the list.
        /// </summary>
        public List<Guid> ListToOutofList { get; } = new List<Guid>();
    }
}
