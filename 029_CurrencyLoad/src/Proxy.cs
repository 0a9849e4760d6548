/*
 * Supplies the currency connector's web proxy by loading new ProxySettings on each call and
 * returning the proxy they describe.
 */
using System.Net;
using CurrencyExtension;
using ProxySettingsProvider;

namespace CurrencyLoad
{
    public class Proxy : IProxy
    {
        #region Implementation of IProxy

        public IWebProxy GetWebProxy()
        {
            ProxySettings proxy = new ProxySettings();
            proxy.LoadSettings();
            return proxy.GetProxy();
        }

        #endregion
    }
}
