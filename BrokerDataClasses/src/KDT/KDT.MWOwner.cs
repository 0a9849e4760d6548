using System;

namespace BrokerDataClasses.KDT
{
    public partial class KDT
    {
        /// <summary>
        /// ID декларации, которую корректирует документ.
        /// </summary>
        public Guid OwnerID { get; set; }
    }
}
