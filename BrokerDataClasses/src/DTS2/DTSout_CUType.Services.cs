/*
 * Declares the saved key ID. Save gives a new Guid to a document whose ID is empty.
 */
using System;

namespace BrokerDataClasses.DTS2
{
    public partial class DTSout_CUType
    {
        [Sector.Core.NeedSave]
        public Guid ID { get; set; }
    }
}
