/*
 * WCF data contract that wraps a list of installed programs. Programs is null until it is
 * assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Stat.Service
{
    [DataContract]
    public class VerInfo
    {
        [DataMember]
        public List<InstalledProgram> Programs { get; set; }
    }
}
