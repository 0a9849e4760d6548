/*
 * Success flag and message shared by the response classes that derive from it.
 */
namespace Cloud.Dto.v1
{
    public class BaseResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
