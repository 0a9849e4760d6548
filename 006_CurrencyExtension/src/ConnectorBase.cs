/*
 * Base for connectors: returns the given base path unchanged and provides an empty, overridable
 * Dispose.
 */
using System;

namespace CurrencyExtension
{
    public class ConnectorBase : IDisposable
    {
        protected String GetProgramPath(String basePath)
        {
            var path = basePath;
            return path;
        }

        public virtual void Dispose() { }
    }
}
