/*
 * Describes one validation finding with its importance level, code, message, link title and
 * address, goods number and Box.
 */
using Validator.SDK.Enums;

namespace Validator.SDK.Models
{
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
