/*
 * Asks for the distinct currencies of a BIN.
 */
namespace Cloud.Dto.v1
{
    public class UniqueCurrenciesRequest
    {
        public string BIN { get; set; }
    }
}
