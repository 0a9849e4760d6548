/*
 * Helpers that decide whether a data source of the form host, optionally followed by a backslash
 * and instance name, points at this machine, work out the host to contact for it, and read an
 * updater flag from the registry. GetHostName relies on IsLocalDB, and both use GetLocalIp for
 * this machine's IPv4 address.
 */
using Microsoft.Win32;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CommonLib.TorlaTor
{
    public static class Utils
    {
        public static bool IsLocalDB(string server)
        {
            // The name is lower-cased so comparisons ignore case, and a null server throws here. A
            // leading dot, as in ".\inst", counts as local straight away.
            string str = server.ToLower();
            if (str.StartsWith("."))
            {
                return true;
            }
            // Only the part before the first backslash is compared, so "Srv01\Main" becomes
            // "srv01". That part is then matched against the loopback names, the local IPv4
            // address and the machine name.
            int index = str.IndexOf(@"\", StringComparison.Ordinal);
            if (index > 0)
            {
                str = str.Substring(0, index);
            }
            return (((((str == ".") || (str == "127.0.0.1")) || (str == "localhost")) || (str == GetLocalIp())) || (str == Environment.MachineName.ToLower()));
        }

        /// <summary>
        /// Returns the IPv4 address of the last up Ethernet interface scanned, or null if there is
        /// none or enumeration fails. Wi-Fi and other interface types are ignored.
        /// </summary>
        private static string GetLocalIp()
        {
            string result = null;
            try
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                for (int i = 0; i < interfaces.Length; i++)
                {
                    if ((interfaces[i].NetworkInterfaceType == NetworkInterfaceType.Ethernet) && (interfaces[i].OperationalStatus == OperationalStatus.Up))
                    {
                        UnicastIPAddressInformationCollection props = interfaces[i].GetIPProperties().UnicastAddresses;
                        foreach (UnicastIPAddressInformation prop in props)
                        {
                            if (prop.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                result = prop.Address.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static bool IsServiceEnabled()
        {
            string keyName = @"Software\Sector\Utils\Updater";

            // The 64-bit registry view is tried first, then the 32-bit one. A missing key or value
            // means disabled; a stored value counts as enabled when it is a nonzero int.
            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            key = key.OpenSubKey(keyName);
            if (key == null)
            {
                key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                key = key.OpenSubKey(keyName);
            }

            if (key != null)
            {
                var v = key.GetValue("IsServiceEnabled");
                if (v != null)
                {
                    return ((int)v) != 0;
                }
            }
            return false;
        }

        public static string GetHostName(string dataSource)
        {
            string hostName = "";

            // Local sources map to the local IPv4 address, falling back to the DNS host name.
            // Other sources keep the text before the first backslash.
            if (IsLocalDB(dataSource))
            {
                string localIp = GetLocalIp();
                if (!String.IsNullOrEmpty(localIp))
                {
                    hostName = localIp;
                }
                else
                {
                    hostName = Dns.GetHostName();
                }
            }
            else
            {
                string[] splittedSource = dataSource.Split(new char[] { '\\' });
                if (splittedSource.Length > 0)
                {
                    hostName = splittedSource[0];
                }
            }

            return hostName;
        }
    }

}
