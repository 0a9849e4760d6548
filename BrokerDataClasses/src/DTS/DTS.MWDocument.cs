using System;
using Sector.Core;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Общее для форм ДТС (ДТС-1 ...): к какому документу она привязана.
    /// </summary>
    public partial class DTS : BrokerSaveObject
    {
        /// <summary>
        /// Владелец ДТС: 1 - декларация на товары (OwnerID - её ID).
        /// </summary>
        [NeedSave]
        public int Owner { get; set; }

        /// <summary>
        /// ID документа-владельца.
        /// </summary>
        [NeedSave]
        public Guid OwnerID { get; set; }
    }
}
