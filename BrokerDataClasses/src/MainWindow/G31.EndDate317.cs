using System;

namespace BrokerDataClasses
{
    public partial class G31
    {
        /// <summary>
        /// End of the period of box 31.7 (StartDate317 is its start).
        /// </summary>
        public DateTime EndDate317 { get; set; }
    }
}
