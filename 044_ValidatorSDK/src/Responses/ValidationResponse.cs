/*
 * Adds an array of validation results and an interrupted flag to BaseResponse.
 */
using Validator.SDK.Models;

namespace Validator.SDK.Responses
{
	public class ValidationResponse : BaseResponse
	{
		public ValidationResult[] Result { get; set; }
		public bool Interrupted { get; set; }
	}
}
