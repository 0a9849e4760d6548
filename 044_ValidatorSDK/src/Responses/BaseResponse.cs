/*
 * Carries a success flag and a message, and ValidationResponse inherits both.
 */
namespace Validator.SDK.Responses
{
	public class BaseResponse
	{
		public bool Success { get; set; }
		public string Message { get; set; }
	}
}
