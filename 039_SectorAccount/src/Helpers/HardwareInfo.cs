/*
 * Collects a machine fingerprint for account requests. Load() builds one snapshot on first use and
 * caches it in a static field for later calls. It queries WMI classes for processor, BIOS, logical
 * disk, IDE controller, base board and operating system, and reads .NET Framework versions from
 * the 32-bit registry view. Load(string) instead rebuilds an instance from JSON. Station
 * identifiers hash a string joined from selected fields with SHA1, GetHashCode uses a CRC of the
 * same string, and each WMI-based part keeps only the first object its query returns.
 */
using System;
using System.Management;
using System.Text;
using System.Reflection;
using Newtonsoft.Json;

namespace Sector.Account.Helpers
{
    public sealed class HardwareInfo
    {
        public int Version { get; set; }
        public ProcessorInfo Processor { get; set; }
        public BiosInfo Bios { get; set; }
        public LogicalDiskInfo LogicalDisk { get; set; }
        public IDEControllerInfo IDEController { get; set; }
        public BaseBoardInfo BaseBoard { get; set; }
        public SystemInfo System { get; set; }
        public DotNetInfo DotNet { get; set; }
        /// <summary>
        /// Base64 form of the public key token of the assembly that defines this type, set in the
        /// constructor.
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// Process-wide cache filled by Load(); both GetStationId and GetStationIdentifier hash
        /// this instance.
        /// </summary>
        private static HardwareInfo CurrentHardware;

        private HardwareInfo()
        {
            // Every instance made through this constructor starts with Version 2 and the assembly
            // token.
            Version = 2;
            Token = Convert.ToBase64String(Assembly.GetAssembly(GetType()).GetName().GetPublicKeyToken());
        }

        /// <summary>
        /// Only isLocal true fills the parts; false leaves every part null.
        /// </summary>
        private HardwareInfo(bool isLocal) : this()
        {
            if (isLocal)
            {
                Processor = new ProcessorInfo(isLocal);
                Bios = new BiosInfo(isLocal);
                LogicalDisk = new LogicalDiskInfo(isLocal);
                IDEController = new IDEControllerInfo(isLocal);
                BaseBoard = new BaseBoardInfo(isLocal);
                System = new SystemInfo(isLocal);
                DotNet = new DotNetInfo();
            }
        }
        /// <summary>
        /// Joins processor name, BIOS caption, disk volume serial, board product, board serial and
        /// OS serial with no separator; a null value appends nothing. Each part object must be
        /// present, and changing the fields or their order changes every station ID.
        /// </summary>
        private string PrepareHashCode()
        {
            var sb = new StringBuilder();

            sb.Append(Processor.Name);            

            sb.Append(Bios.Caption);
            sb.Append(LogicalDisk.VolumeSerialNumber);
            sb.Append(BaseBoard.Product);
            sb.Append(BaseBoard.SerialNumber);
            sb.Append(System.SerialNumber);

            return sb.ToString();
        }

        /// <summary>
        /// The snapshot is taken once per process, so hardware changes after the first call are not
        /// seen.
        /// </summary>
        public static HardwareInfo Load()
        {
            if (CurrentHardware == null)
                CurrentHardware = new HardwareInfo(true);
            return CurrentHardware;
        }

        /// <summary>
        /// Parses a snapshot from JSON and leaves the cached one untouched.
        /// </summary>
        public static HardwareInfo Load(string value)
        {
            return JsonConvert.DeserializeObject<HardwareInfo>(value);
        }

        /// <summary>
        /// Makes sure the cache exists, then hashes its fingerprint string with SHA1 through
        /// HashHelper.
        /// </summary>
        public static string GetStationId()
        {
            Load();
            return HashHelper.GetHash(HashHelper.HashMethod.SHA1, CurrentHardware.PrepareHashCode());
        }

        /// <summary>
        /// Hashes the cached snapshot rather than this instance, so Load() must have run first. On
        /// an instance from Load(string), it still describes the local machine.
        /// </summary>
        public string GetStationIdentifier()
        {
            return HashHelper.GetHash(HashHelper.HashMethod.SHA1, CurrentHardware.PrepareHashCode());
        }
        
        /// <summary>
        /// A CRC of the same fingerprint string, cast to int; unlike GetStationIdentifier, it uses
        /// this instance's fields.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)HashHelper.CRC(PrepareHashCode());
        }
        
        public class BaseInfo
        {
            /// <summary>
            /// Connects to the local ROOT\CIMV2 WMI namespace and runs the given WQL query;
            /// connection and query errors reach the caller.
            /// </summary>
            protected ManagementObjectCollection LoadCollection(string query)
            {
                var scope = new ManagementScope("ROOT\\CIMV2");
                scope.Connect();
                var objectQuery = new ObjectQuery(query);
                var searcher = new ManagementObjectSearcher(scope, objectQuery);
                return searcher.Get();
            }
        }

        public class ProcessorInfo : BaseInfo
        {
            public ProcessorInfo()
            { }

            /// <summary>
            /// Copies fields from the first processor returned only; if none is returned, all stay
            /// null.
            /// </summary>
            public ProcessorInfo(bool isLocal)
            {
                foreach (ManagementObject info in LoadCollection("select * from Win32_Processor"))
                {
                    Caption = (string)info["Caption"];
                    Manufacturer = (string)info["Manufacturer"];
                    ProcessorId = (string)info["ProcessorId"];
                    Name = (string)info["Name"];
                    break;
                }
            }

            public string Caption { get; set; }
            public string Manufacturer { get; set; }
            public string ProcessorId { get; set; }
            public string Name { get; set; }
        }

        public class BiosInfo : BaseInfo
        {
            public BiosInfo()
            { }

            public BiosInfo(bool isLocal)
            {
                // Caption is the BIOS value used in the station ID.
                foreach (ManagementObject info in LoadCollection("select * from Win32_BIOS"))
                {
                    Caption = (string)info["Caption"];
                    Manufacturer = (string)info["Manufacturer"];
                    break;
                }
            }

            public string Caption { get; set; }
            public string Manufacturer { get; set; }
        }

        public class LogicalDiskInfo : BaseInfo
        {
            public LogicalDiskInfo()
            { }

            /// <summary>
            /// The first disk WMI returns is used, whatever its drive letter, and its volume serial
            /// feeds the station ID.
            /// </summary>
            public LogicalDiskInfo(bool isLocal)
            {
                foreach (ManagementObject info in LoadCollection("select * from Win32_LogicalDisk"))
                {
                    DeviceID = (string)info["DeviceID"];
                    VolumeSerialNumber = (string)info["VolumeSerialNumber"];
                    break;
                }
            }

            public string DeviceID { get; set; }
            public string VolumeSerialNumber { get; set; }
        }

        public class IDEControllerInfo : BaseInfo
        {
            public IDEControllerInfo()
            { }

            /// <summary>
            /// Unlike the other parts, failures are swallowed here, and DeviceID stays "not
            /// detected" when the query fails or returns nothing.
            /// </summary>
            public IDEControllerInfo(bool isLocal)
            {
                DeviceID = "not detected";
                try
                {
                    foreach (ManagementObject info in LoadCollection("select * from Win32_IDEController"))
                    {
                        DeviceID = (string)info["DeviceID"];
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }

            public string DeviceID { get; set; }
        }

        public class BaseBoardInfo : BaseInfo
        {
            public BaseBoardInfo()
            { }

            /// <summary>
            /// Product and SerialNumber feed the station ID.
            /// </summary>
            public BaseBoardInfo(bool isLocal)
            {
                foreach (ManagementObject info in LoadCollection("select * from Win32_BaseBoard"))
                {
                    Manufacturer = (string)info["Manufacturer"];
                    Product = (string)info["Product"];
                    SerialNumber = (string)info["SerialNumber"];
                    Version = (string)info["Version"];
                    break;
                }
            }

            public string Manufacturer { get; set; }
            public string Product { get; set; }
            public string SerialNumber { get; set; }
            public string Version { get; set; }
        }

        public class SystemInfo : BaseInfo
        {
            public SystemInfo()
            { }

            public SystemInfo(bool isLocal)
            {
                foreach (ManagementObject info in LoadCollection("select * from Win32_OperatingSystem"))
                {
                    // SerialNumber feeds the station ID.
                    SerialNumber = (string)info["SerialNumber"];
                    Version = (string)info["Version"];
                    Organization = (string)info["Organization"];
                    try
                    {
                        // The indexer throws when the property is not found. The fallback then
                        // records the process bitness, e.g. "Ex 32" when IntPtr.Size is 4.
                        OSArchitecture = (string)info["OSArchitecture"];
                    }
                    catch (Exception)
                    {
                        OSArchitecture = "Ex " + (IntPtr.Size * 8);
                    }
                    WindowsDirectory = (string)info["WindowsDirectory"];
                    Name = (string)info["Name"];
                    break;
                }
            }

            public string SerialNumber { get; set; }
            public string Version { get; set; }
            public string Organization { get; set; }
            public string OSArchitecture { get; set; }
            public string WindowsDirectory { get; set; }
            public string Name { get; set; }
        }
				

		
		public class DotNetInfo
        {
            /// <summary>
            /// Older versions are read first, then the 4.5+ entry overwrites Version when it has a
            /// Release value.
            /// </summary>
            public DotNetInfo()
            {
                GetVersionFromRegistry();
                Get45PlusFromRegistry();
            }

            /// <summary>
            /// Uses the 32-bit registry view, so on 64-bit Windows the reads go to the redirected
            /// WOW6432Node keys.
            /// </summary>
            private void GetVersionFromRegistry()
            {
                // Opens the registry key for the .NET Framework entry.
                using (var ndpKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                    Microsoft.Win32.RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
                {
                    foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                    {
                        // Skip .NET Framework 4.5 version information.
                        if (versionKeyName == "v4")
                        {
                            // The v4 Full subkey is read by Get45PlusFromRegistry instead.
                            continue;
                        }

                        // Each v-prefixed subkey overwrites Version and SP, so the last one
                        // enumerated wins.
                        if (versionKeyName.StartsWith("v", StringComparison.Ordinal))
                        {
                            var versionKey = ndpKey.OpenSubKey(versionKeyName);
                            Version = (string)versionKey.GetValue("Version", "");
                            SP = versionKey.GetValue("SP", "").ToString();
                            var install = versionKey.GetValue("Install", "").ToString();

                            if (!string.IsNullOrEmpty(install) && !string.IsNullOrEmpty(SP))
                            {
                                var recordExists = (install == "1");
                            }

                            // When the version key has no Version value, its subkeys are scanned.
                            // Each subkey overwrites Version, and also SP when it has a Version.
                            if (string.IsNullOrEmpty(Version))
                            {
                                // Search for installation status in subkeys
                                foreach (string subKeyName in versionKey.GetSubKeyNames())
                                {
                                    var subKey = versionKey.OpenSubKey(subKeyName);
                                    Version = (string)subKey.GetValue("Version", "");

                                    if (!string.IsNullOrEmpty(Version))
                                    {
                                        SP = subKey.GetValue("SP", "").ToString();
                                    }
                                    install = subKey.GetValue("Install", "").ToString();

                                    if (!string.IsNullOrEmpty(install))
                                    {
                                        if (string.IsNullOrEmpty(SP) || install != "1")
                                            _ = install == "1";
                                    }
                                }
                            }
                        }
                    }
                }
            }

            private void Get45PlusFromRegistry()
            {
                using (var ndpKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                    Microsoft.Win32.RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                {
                    if (ndpKey != null && ndpKey.GetValue("Release") != null)
                    {
                        // Release is stored as the decimal text of the value; the int cast needs
                        // it to be a DWORD.
                        Release = ((int)ndpKey.GetValue("Release")).ToString();
                        Version = (string)ndpKey.GetValue("Version");
                    }
                }
            }

            public string Version { get; set; }
            public string Release { get; set; }
            public string SP { get; set; }
        }
    }
}
