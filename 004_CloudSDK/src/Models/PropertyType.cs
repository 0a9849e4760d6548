/*
 * Holds an int id, a string value and a DataType string, with no conversion done here.
 */
namespace Cloud.SDK.Models
{
    public class PropertyType
    {
        public int Id { get; set; }
        public string Value { get; set; }
        public string DataType { get; set; }
    }
}
