using System;

namespace BrokerDataClasses.DTS2
{
    public partial class DTSout_CUType
    {
        public Guid ID { get; set; }
    }
}
