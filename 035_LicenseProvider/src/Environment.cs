/*
 * Looks up the updater's install directory in the local machine registry. It tries the native key
 * first, then the WOW6432Node view, and succeeds only if a non-empty path names an existing
 * directory.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace LicenseProvider
{
    public static class Environment
    {
        public static bool GetLauncherPath(out string path)
        {
            path = null;
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Sector\Utils\Updater", false);
            if (key != null) path = (string)key.GetValue("InstallDir", null);
            // The WOW6432Node key is consulted only when the native key is absent or holds no
            // value.
            if (string.IsNullOrEmpty(path))
            {
                key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Sector\Utils\Updater", false);
                if (key != null) path = (string)key.GetValue("InstallDir", null);
            }
            return (!string.IsNullOrEmpty(path) && Directory.Exists(path));
        }
    }
}
