/*
 * Tells the currency connector which country program to use, and always answers CountryProgram.Ru.
 */
using CurrencyExtension;

namespace CurrencyLoad
{
    public class RequestCountryProgram : IRequestCountryProgram
    {
        #region Implementation of IRequestCountryProgram

        public CountryProgram GetCountryProgram()
        {
            return CountryProgram.Ru;
        }

        #endregion
    }
}
