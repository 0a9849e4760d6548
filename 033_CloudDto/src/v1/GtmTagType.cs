/*
 * A pair made of a name string and a value string.
 */
namespace Cloud.Dto.v1
{
    public class GtmTagType
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
