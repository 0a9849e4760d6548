/*
 * One remark from cloud validation. CloudService.Validate returns an array of these, empty rather
 * than null when the response has none.
 */
namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Замечание проверки декларации в облаке.
    /// </summary>
    public class ValidationResult
    {
        public ImportanceLevel ImportanceLevel { get; set; }

        public string Code { get; set; }

        public string Message { get; set; }

        public string UrlTitle { get; set; }

        public string Url { get; set; }

        public int GoodsNumber { get; set; }

        public Box Box { get; set; }
    }
}
