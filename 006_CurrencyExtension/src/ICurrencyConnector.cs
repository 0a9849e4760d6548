using System;
using System.Data.SqlClient;
using System.Windows.Controls;

namespace CurrencyExtension
{
    public interface ICurrencyConnector
    {
        /// <summary>
        /// Receives the connection, proxy and edition provider once, at construction.
        /// </summary>
        void Initialization(SqlConnection connection, IProxy proxy, IRequestCountryProgram requestCountryProgram);
        /// <summary>
        /// Called from Dispose before the connector reference is dropped.
        /// </summary>
        void Finalization();
        UserControl ShowDialog();
        /// <summary>
        /// isAutoUpdate defaults to false when omitted.
        /// </summary>
        CurrencyRate CurrencyRate(DateTime date, String baseCurrencyCode, String foreignCurrencyCode, Boolean isAutoUpdate = false);
        UserControl GetWebRequestFailureUserControl();

    }

    public interface IProxy
    {
        System.Net.IWebProxy GetWebProxy();
    }
        
    public interface IRequestCountryProgram
    {
        CountryProgram GetCountryProgram();
    }

    /// <summary>
    /// The country edition passed to the add-in. Its name is the base currency's Alpha3 (Enum.GetName),
    /// so the aliases come after the codes they stand for.
    /// </summary>
    public enum CountryProgram { KZT, KGS, Ru, Kazakhstan = KZT, Kyrgyzstan = KGS }


}
