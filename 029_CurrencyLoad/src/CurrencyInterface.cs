/*
 * Wraps a CurrencyConnector built on the given SQL connection, using the local Proxy and
 * RequestCountryProgram. It hands out the connector's ICurrencyConnector and disposes the
 * connector on Dispose.
 */
using System;
using System.Data.SqlClient;
using CurrencyExtension;

namespace CurrencyLoad
{
    public class CurrencyInterface : IDisposable
    {
        private readonly CurrencyConnector connector;

        public CurrencyInterface(SqlConnection connection)
        {
            Proxy proxy = new Proxy();
            connector = new CurrencyConnector(connection, 
                proxy, 
                new RequestCountryProgram());
        }
        public void Dispose()
        {
            connector.Dispose();
        }

        public ICurrencyConnector GetCurrencyConnector()
        {
            return connector.GetCurrencyConnector();
        }
    }
}
