/*
 * Returns an array of CurrencyType entries.
 */
namespace Cloud.Dto.v1
{
    public class UniqueCurrenciesResponse: BaseResponse
    {
        public CurrencyType[] Currencies { get; set; }
    }
}
