/*
 * WCF result of a send call: a success flag plus an error text and a numeric error code.
 */
using System.Runtime.Serialization;

namespace Stat.Service
{
    [DataContract]
    public class SendResult
    {
        [DataMember]
        public bool IsSuccess { get; set; }
        [DataMember]
        public string ErrorStr { get; set; }
        [DataMember]
        public int ErrorCode { get; set; }
    }
}
