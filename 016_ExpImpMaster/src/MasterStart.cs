using System;
using System.Linq;
using Core;
using EnvironmentProvider.Base;
using sdoc_lib;

namespace ExpImpMaster
{
    /// <summary>
    /// What the start does before the window: the launcher's /Connection= (else the folder's
    /// default.udl) becomes the export/import library's connection, with the environment provider.
    /// </summary>
    public static class MasterStart
    {
        private const string ConnectionArg = "/Connection=";

        public static LibraryManager Connect(string programDir, string[] args)
        {
            string connection = args
                .Where(a => a.StartsWith(ConnectionArg, StringComparison.OrdinalIgnoreCase))
                .Select(a => a.Substring(ConnectionArg.Length).Trim('"'))
                .FirstOrDefault();
            LibraryManager manager = new LibraryManager { ConnectionString = connection };
            manager.InitializeEnvironmentInfo(programDir, new EnvProviderConnector(programDir, connection));
            SdocConnector.Connector = manager;
            return manager;
        }
    }
}
