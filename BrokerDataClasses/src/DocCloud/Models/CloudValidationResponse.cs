using Cloud.Dto.v1;

namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Ответ проверки декларации (ValidationResponse) в типах программы.
    /// </summary>
    public class CloudValidationResponse : BaseResponse
    {
        public ValidationResult[] Result { get; set; }

        public bool Interrupted { get; set; }
    }
}
