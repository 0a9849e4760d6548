/*
 * WCF data contract for one installed program, with its numeric ID and version string.
 */
using System;
using System.Runtime.Serialization;

namespace Stat.Service
{
    [DataContract]
    public class InstalledProgram
    {
        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public int ProgID { get; set; }
    }
}
