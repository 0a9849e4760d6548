/*
 * WCF data contract pairing an authentication key with a token ID. Only the DataMember properties
 * are serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Stat.Service
{
    [DataContract]
    public class AuthRequest
    {
        [DataMember]
        public string AuthKey { get; set; }

        [DataMember]
        public Guid TokenID { get; set; }
    }
}
