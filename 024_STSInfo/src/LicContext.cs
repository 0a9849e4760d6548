/*
 * Shared entry point for license keys. The static constructor applies proxy settings and the
 * addresses from Urls before any member runs. GetKeys wraps headless and on-premises keys in
 * KeyInfo once and caches the list under a lock, and InvalidateKeysCache forces a rebuild.
 * ActivatePaymentLicense activates a license on the first on-premises key, loads it through
 * LoadVirtualKey and invalidates the cache on success. EnsureCloudDbNetworkAccessible reports
 * whether a cloud-enabled key can reach its database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Sector.Account;
using Sector.Account.Clients;

namespace STS.Info
{
    public static class LicContext
    {
        private static readonly Logger _logger = LoggerFactory.GetLogger();

        /// <summary>
        /// Null or empty means not loaded. An empty result is stored but still counts as not
        /// loaded, so GetKeys queries again on the next call.
        /// </summary>
        private static List<KeyInfo> _keyInfoList = null;

        //загрузка ключей - не параллельно
        private static readonly object _lock = new object();

        static LicContext()
        {
            // Runs once before the first use of any LicContext member, so the proxy and addresses
            // are set before KeyInfo first reaches the account client.
            SetProxySectorClient();
            SectorClientBase.SetUris(Urls.LicensesApiUrl, Urls.LoginUrl);
            Key.CheckEvidence(typeof(LicContext));
        }

        public static void SetProxySectorClient()
        {
            // Reloads proxy settings on every call, so a change takes effect at the next network
            // use.
            var proxySettings = new ProxySettingsProvider.ProxySettings();
            proxySettings.LoadSettings();
            SectorClientBase.SetProxy(proxySettings.GetProxy());
        }

        //Возвращает список связочно ключей: если найден удаленных ключ, то будет его локальная копия. Если удаленных ключей несколько - будет несколько локальных копий.
        public static List<KeyInfo> GetKeys()
        {
            // для выхода из метода без блокировки
            if (_keyInfoList != null && _keyInfoList.Count > 0)
            {
                // Returns a copy of the list, so callers cannot change the cache, though the
                // KeyInfo objects inside are shared.
                return _keyInfoList.ToList();
            }

            lock (_lock)
            {
                // повторная проверка после блокировки
                // возможно к этому моменту список заполнился из другого подключения к базе
                if (_keyInfoList != null && _keyInfoList.Count > 0)
                {
                    return _keyInfoList.ToList();
                }

                List<KeyInfo> newKeyInfoList = new List<KeyInfo>();

                List<Key> keyList = Key.GetAll();
                if (keyList != null)
                {
                    // If no headless key is found, the key list is read once more after 200 ms,
                    // and that second result is used as it is.
                    bool result = keyList.Any(a => a.WorkplaceType == WorkplaceType.Headless);

                    if (!result)
                    {
                        System.Threading.Thread.Sleep(200);
                        keyList = Key.GetAll();
                    }
                }
                
                if (keyList != null)
                {
                    foreach (Key workplaceKey in keyList)
                    {
                        // Only headless and on-premises keys are wrapped; other workplace types
                        // are dropped.
                        if (workplaceKey.WorkplaceType == WorkplaceType.Headless || workplaceKey.WorkplaceType == WorkplaceType.OnPremises)
                        {
                            KeyInfo ki = new KeyInfo(false) { Key = workplaceKey };
                            newKeyInfoList.Add(ki);
                        }
                    }
                }

                // store result before exiting lock, so other callers have the updated list
                _keyInfoList = newKeyInfoList;

                return _keyInfoList.ToList();
            }
        }

        public static void InvalidateKeysCache()
        {
            lock (_lock)
            {
                _keyInfoList = null;
            }
        }

        /// <summary>
        /// Load license data for a virtual key.
        /// </summary>
        /// <param name="key">Virtual key for loading license data</param>
        /// <returns>False if number is <see cref="string.Empty"/></returns>
        public static bool LoadVirtualKey(KeyInfo key)
        {
            // Only a non-null wrapper holding an on-premises key is accepted; anything else throws
            // ArgumentException.
            if (key == null || key.Key == null)
                throw new ArgumentException("key cannot be null");
            if (key.Key.WorkplaceType != WorkplaceType.OnPremises)
                throw new ArgumentException("unexpected key type: " + Enum.GetName(typeof(WorkplaceType), key.WorkplaceType));

            try
            {
                key.LoadLicenseData();
                // Success needs both a filled workplace number and the STS role in the loaded
                // profile. Any exception during loading is logged and yields false.
                return key.IsWorkplaceNumberFilled && key.Profile.RoleExists("STS");
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return false;
            }
        }

        public static void ActivatePaymentLicense(string number, out KeyInfo outKey)
        {
            SetProxySectorClient();
            outKey = null;

            // Activation targets the first on-premises key from a fresh Key.GetAll, not from the
            // cached list.
            var firstWpKey = Key.GetAll().FirstOrDefault(a => a.WorkplaceType == WorkplaceType.OnPremises);
            if (firstWpKey != null)
            {  
                // Errors from Activate reach the caller; only errors from the later refresh and
                // load are caught.
                firstWpKey.Activate(number);

                KeyInfo key = new KeyInfo(false) { Key = firstWpKey };
                try
                {
                    key.UpdateLicense();
                    if (LoadVirtualKey(key))
                    {
                        outKey = key;
                        // Cleared so the next GetKeys builds fresh wrappers.
                        InvalidateKeysCache();
                    }
                    else
                        throw new Exception("Активированная лицензия не позволяет работать с программой \"D-Sector TS\"");
                }
                catch (Exception ex)
                {
                    // Failures, including a license rejected for lacking STS access, are only
                    // logged. outKey then stays null, which is how the caller learns of the
                    // failure.
                    _logger.LogException(ex);
                }
            }
        }

        public static bool EnsureCloudDbNetworkAccessible(KeyInfo key)
        {
            try
            {
                // Keys without a valid profile or without cloud access need no check and count as
                // accessible.
                if (key.Profile == null || key.Profile.ProfileState == TicketState.Undefined || !key.IsAllowCloud)
                    return true;

                var dbNetworkAccessState = Uitls.EnsureCloudDbNewtworkAccessible(key.Key.Workplace);
                // None, Accessible and any unlisted state pass; only UnknownError and
                // NotAccessible fail.
                switch (dbNetworkAccessState)
                {
                    case Sector.Account.Clients.Commands.CloudDbNetworkAccessibleState.None:
                    case Sector.Account.Clients.Commands.CloudDbNetworkAccessibleState.Accessible:
                    default:
                        break;

                    case Sector.Account.Clients.Commands.CloudDbNetworkAccessibleState.UnknownError:
                    case Sector.Account.Clients.Commands.CloudDbNetworkAccessibleState.NotAccessible:
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the console, not the logger, and count as not accessible.
                Console.WriteLine($"Ошибка выдачи доступа на облачную БД: {ex.Message}");
                return false;
            }

            return true;
        }
    }
}
