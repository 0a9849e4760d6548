/*
 * Returns the validation findings with an Interrupted flag.
 */
using Cloud.SDK.Models.Validator;

namespace Cloud.SDK.Responses
{
    public class ValidationResponse : BaseResponse
    {
        public ValidationResult[] Result { get; set; }
        public bool Interrupted { get; set; }
    }
}
