/*
 * Reports whether a DTS exists, along with its form number.
 */
namespace Cloud.SDK.Responses
{
    public class DTSExistsResponse : BaseResponse
    {
        public bool Exists { get; set; }
        public int DTSForm { get; set; }
    }
}
