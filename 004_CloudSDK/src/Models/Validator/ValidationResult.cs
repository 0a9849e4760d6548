/*
 * Describes one validation finding with its importance, code and message, a link title and URL,
 * and the goods number and box it concerns.
 */
using Cloud.SDK.Enums;

namespace Cloud.SDK.Models.Validator
{
    public class ValidationResult
    {
        public ImportanceLevel ImportanceLevel { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
        public string UrlTitle { get; set; }
        public string Url { get; set; }
        public int GoodsNumber { get; set; }
        public Cloud.Dto.Box Box { get; set; }
    }
}
