/*
 * WCF data contract that identifies a document by its NumID and KeyNo strings.
 */
using System.Runtime.Serialization;

namespace Stat.Service
{
    [DataContract]
    public class DTInfo
    {
        [DataMember]
        public string NumID { get; set; }

        [DataMember]
        public string KeyNo { get; set; }
    }
}
