using System;
using System.Net;
using Microsoft.Win32;

namespace ProxySettingsProvider
{
    /// <summary>
    /// Настройки прокси-сервера программ. Хранятся в реестре HKCU\Software\Sector\Utils\Proxy:
    /// UseProxy (0/1), UseSystemProxy (0/1), Address, Port, UserName, Password.
    /// </summary>
    public class ProxySettings
    {
        public const string RegistryPath = @"Software\Sector\Utils\Proxy";

        public bool UseProxy { get; set; }
        public bool UseSystemProxy { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Читает настройки из реестра; без сохранённых настроек прокси не используется.
        /// </summary>
        public void LoadSettings()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
            {
                if (key == null)
                {
                    UseProxy = false;
                    return;
                }
                UseProxy = Convert.ToInt32(key.GetValue("UseProxy", 0)) != 0;
                UseSystemProxy = Convert.ToInt32(key.GetValue("UseSystemProxy", 0)) != 0;
                Address = key.GetValue("Address") as string;
                Port = Convert.ToInt32(key.GetValue("Port", 0));
                UserName = key.GetValue("UserName") as string;
                Password = key.GetValue("Password") as string;
            }
        }

        /// <summary>
        /// Прокси по загруженным настройкам: null, если прокси не используется; системный прокси
        /// (с учётными данными Windows, если имя не задано); иначе заданный адрес и порт.
        /// </summary>
        public IWebProxy GetProxy()
        {
            if (!UseProxy)
                return null;

            IWebProxy proxy;
            if (UseSystemProxy || string.IsNullOrEmpty(Address))
                proxy = WebRequest.GetSystemWebProxy();
            else
                proxy = Port > 0 ? new WebProxy(Address, Port) : new WebProxy(Address);

            if (!string.IsNullOrEmpty(UserName))
                proxy.Credentials = new NetworkCredential(UserName, Password);
            else
                proxy.Credentials = CredentialCache.DefaultCredentials;
            return proxy;
        }
    }
}
