/*
 * Pairs a tag name with a string value, with no check on either.
 */
namespace Cloud.SDK.Models
{
    public class GtmTagType
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
