/*
 * Loads the currency add-in from CurrencyLibrary.dll in the application's base directory,
 * initializes it with the SQL connection, proxy and country source, and hands it out. Dispose
 * finalizes it.
 */
using System;
using System.Data.SqlClient;
using System.IO;

namespace CurrencyExtension
{
    public class CurrencyConnector : ConnectorBase
    {
        private readonly AssemblyLoader Loader;
        private ICurrencyConnector Connector;

        public CurrencyConnector(SqlConnection connection, IProxy proxy, IRequestCountryProgram requestCountryProgram)
        {
            var programPath = GetProgramPath(AppDomain.CurrentDomain.BaseDirectory);

            Loader = new AssemblyLoader(programPath);

            Connector = Loader.GetExtension<ICurrencyConnector>(Path.Combine(programPath, "CurrencyLibrary.dll"));

            // If the DLL has no matching type, Connector stays null and initialization is skipped.
            Connector?.Initialization(connection, proxy, requestCountryProgram);
        }

        public override void Dispose()
        {
            if (Connector == null)
                return;

            Connector.Finalization();
            // Clearing the field makes a second Dispose return early instead of finalizing twice.
            Connector = null;
            GC.Collect();
        }

        public ICurrencyConnector GetCurrencyConnector() => Connector;

    }
}
