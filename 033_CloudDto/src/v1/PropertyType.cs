/*
 * An integer id with a string value and a string naming its data type.
 */
namespace Cloud.Dto.v1
{
    public class PropertyType
    {
        public int Id { get; set; }
        public string Value { get; set; }
        public string DataType { get; set; }
    }
}
