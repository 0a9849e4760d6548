/*
 * Base of each response class here, holding a success flag and a message.
 */
namespace Cloud.SDK.Responses
{
    public class BaseResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
