using System;

namespace BrokerDataClasses.KDT
{
    public partial class KDT
    {
        /// <summary>
        /// ID декларации, которую корректирует документ.
        /// </summary>
        [Sector.Core.NeedSave]
        public Guid OwnerID { get; set; }
    }
}
