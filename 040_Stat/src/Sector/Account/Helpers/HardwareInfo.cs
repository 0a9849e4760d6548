/*
 * Builds a description of the local machine from WMI classes under ROOT\CIMV2 and from the .NET
 * Framework setup registry keys, and derives station identifiers from part of it. Load() builds
 * one shared instance on its first call and returns that instance afterwards. GetStationId()
 * hashes seven of the collected fields of that shared instance with SHA1, while GetHashCode()
 * applies a CRC to the same fields of the current instance. Each nested info class keeps only the
 * first object its WMI query returns. Instances can be turned into JSON with GetJson() and read
 * back with Load(string).
 */
using System;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security.Policy;
using System.Text;

using Newtonsoft.Json;

namespace Sector.Account.Helpers
{
  internal sealed class HardwareInfo
  {
    /// <summary>
    /// Shared instance set by the first Load() call and reused by every later Load() and
    /// GetStationId() call.
    /// </summary>
    private static HardwareInfo CurrentHardware;

    private HardwareInfo()
    {
      Version = 1;
      // Token is the Base64 form of the public key token of the assembly that declares
      // HardwareInfo, so it depends on the build, not on the machine.
      Token = Convert.ToBase64String(Assembly.GetAssembly(GetType()).GetName().GetPublicKeyToken());
    }

    private HardwareInfo(bool isLocal)
      : this()
    {
      // With isLocal false, only Version and Token are set and every info object stays null, so
      // PrepareHashCode would throw a NullReferenceException on such an instance.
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
    /// Read on every access and computed from the shared instance, not from this object's own
    /// fields. Because it is a public getter, GetJson() also serializes it, which triggers Load()
    /// and hashing.
    /// </summary>
    public string StationID
    {
      get
      {
        return GetStationId();
      }
    }

    public int Version { get; set; }
    public ProcessorInfo Processor { get; set; }
    public BiosInfo Bios { get; set; }
    public LogicalDiskInfo LogicalDisk { get; set; }
    public IDEControllerInfo IDEController { get; set; }
    public BaseBoardInfo BaseBoard { get; set; }
    public SystemInfo System { get; set; }
    public DotNetInfo DotNet { get; set; }
    public string Token { get; set; }

    /// <summary>
    /// Fields are joined without separators, and a null value adds nothing. For example, "ab"
    /// followed by "c" yields the same string as "a" followed by "bc".
    /// </summary>
    private string PrepareHashCode()
    {
      var sb = new StringBuilder();

      sb.Append(this.Processor.Name);
      sb.Append(this.Bios.Caption);
      sb.Append(this.IDEController.DeviceID);
      sb.Append(this.LogicalDisk.VolumeSerialNumber);
      sb.Append(this.BaseBoard.Product);
      sb.Append(this.BaseBoard.SerialNumber);
      sb.Append(this.System.SerialNumber);

      return sb.ToString();
    }

    public static HardwareInfo Load()
    {
      if (CurrentHardware == null)
      {
        CurrentHardware = new HardwareInfo(true);
      }

      return CurrentHardware;
    }

    /// <summary>
    /// Returns a new instance built from the JSON and leaves the shared instance unchanged.
    /// </summary>
    public static HardwareInfo Load(string value)
    {
      return JsonConvert.DeserializeObject<HardwareInfo>(value);
    }

    public string GetJson()
    {
      return JsonConvert.SerializeObject(this);
    }

    public static string GetStationId()
    {
      // Makes sure the shared instance exists, because CurrentHardware is used directly on the
      // next line.
      Load();
      var sHash = HashHelper.GetHash(HashHelper.HashMethod.SHA1, CurrentHardware.PrepareHashCode());
      return sHash;
    }

    public override int GetHashCode()
    {
      // The CRC value is cast to int to fit the override's return type.
      var crc32 = HashHelper.CRC(this.PrepareHashCode());

      return (int)crc32;
    }

    public class BaseInfo
    {
      /// <summary>
      /// Connects to ROOT\CIMV2 and runs the given WQL query. The collection is returned as is and
      /// is not disposed here.
      /// </summary>
      protected ManagementObjectCollection LoadCollection(string query)
      {
        var ms = new ManagementScope(@"ROOT\CIMV2");
        ms.Connect();

        var oq = new ObjectQuery(query);

        var searcher = new ManagementObjectSearcher(ms, oq);
        return searcher.Get();
      }
    }


    public class ProcessorInfo : BaseInfo
    {
      public ProcessorInfo()
      {
      }

      public ProcessorInfo(bool isLocal)
      {
        // The isLocal argument is not read. Only the first processor is kept because of the break,
        // and if the query returns no rows, every property stays null.
        foreach (var o in this.LoadCollection("select * from Win32_Processor"))
        {
          Caption = (string)o["Caption"];
          Manufacturer = (string)o["Manufacturer"];
          ProcessorId = (string)o["ProcessorId"];
          Name = (string)o["Name"];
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
      {
      }

      public BiosInfo(bool isLocal)
      {
        // Keeps only the first BIOS object, or leaves both properties null if the query returns
        // none.
        foreach (var o in this.LoadCollection("select * from Win32_BIOS"))
	      {
          Caption = (string)o["Caption"];
          Manufacturer = (string)o["Manufacturer"];
          break;
        }

      }

      public string Caption { get; set; }
      public string Manufacturer { get; set; }
    }


    public class LogicalDiskInfo : BaseInfo
    {
      public LogicalDiskInfo()
      {
      }

      public LogicalDiskInfo(bool isLocal)
      {
        // Keeps the first logical disk in WMI enumeration order, so the drive whose serial feeds
        // the hash is whichever WMI lists first.
        foreach (var o in this.LoadCollection("select * from Win32_LogicalDisk"))
	      {
          DeviceID = (string)o["DeviceID"];
          VolumeSerialNumber = (string)o["VolumeSerialNumber"];
          break;
        }

      }

      public string DeviceID { get; set; }
      public string VolumeSerialNumber { get; set; }
    }


    public class IDEControllerInfo : BaseInfo
    {
      public IDEControllerInfo()
      {
      }

      public IDEControllerInfo(bool isLocal)
      {
        // Keeps the DeviceID of the first IDE controller. If the machine reports none, the
        // property stays null and adds nothing to the hash string.
        foreach (var o in this.LoadCollection("select * from Win32_IDEController"))
	      {
          DeviceID = (string)o["DeviceID"];
          break;
        }

      }

      public string DeviceID { get; set; }
    }


    public class BaseBoardInfo : BaseInfo
    {
      public BaseBoardInfo()
      {
      }

      public BaseBoardInfo(bool isLocal)
      {
        // Product and SerialNumber from this first board are two of the seven hash inputs.
        foreach (var o in this.LoadCollection("select * from Win32_BaseBoard"))
	      {
          Manufacturer = (string) o["Manufacturer"];
          Product = (string) o["Product"];
          SerialNumber = (string) o["SerialNumber"];
          Version = (string) o["Version"];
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
      {
      }

      public SystemInfo(bool isLocal)
      {
        foreach (var o in this.LoadCollection("select * from Win32_OperatingSystem"))
        {
          SerialNumber = (string)o["SerialNumber"];
          Version = (string)o["Version"];
          Organization = (string)o["Organization"];
          // The indexer throws when the property is not defined for the class. In that case the
          // fallback records the process bitness, for example "Ex 64" when IntPtr.Size is 8.
          try
          {
            OSArchitecture = (string)o["OSArchitecture"];
          }
          catch (Exception)
          {
            OSArchitecture = "Ex " + (IntPtr.Size * 8);
          }
          WindowsDirectory = (string)o["WindowsDirectory"];
          Name = (string)o["Name"];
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
			/// Order matters here: Get45PlusFromRegistry runs second and overwrites Version
			/// whenever a v4\Full Release value exists.
			/// </summary>
			public DotNetInfo()
			{
				GetVersionFromRegistry();
				Get45PlusFromRegistry();
			}

			private void GetVersionFromRegistry()
			{
				// Opens the registry key for the .NET Framework entry.
				using (Microsoft.Win32.RegistryKey ndpKey =
							Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
							Microsoft.Win32.RegistryView.Registry32)
						.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
				{
					// Skips "v4", which is read by Get45PlusFromRegistry through v4\Full, and
					// ignores names that don't start with "v". Each matching key overwrites
					// Version and SP, so the last key enumerated wins. For example, with keys
					// v2.0.50727 and then v3.5, the v3.5 values remain.
					foreach (string versionKeyName in ndpKey.GetSubKeyNames())
					{
						if (versionKeyName == "v4")
						{
							continue;
						}
						if (versionKeyName.StartsWith("v", StringComparison.Ordinal))
						{
							Microsoft.Win32.RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
							this.Version = (string)versionKey.GetValue("Version", "");
							this.SP = versionKey.GetValue("SP", "").ToString();
							// A version key without its own Version value is searched through its
							// subkeys, each of which overwrites Version. SP is updated only when
							// that subkey's Version is non-empty.
							if (string.IsNullOrEmpty(this.Version))
							{
								foreach (string subKeyName in versionKey.GetSubKeyNames())
								{
									Microsoft.Win32.RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
									this.Version = (string)subKey.GetValue("Version", "");
									if (!string.IsNullOrEmpty(this.Version))
										this.SP = subKey.GetValue("SP", "").ToString();
								}
							}
						}
					}
				}
			}

			private void Get45PlusFromRegistry()
			{
				using (Microsoft.Win32.RegistryKey ndpKey =
							Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
							Microsoft.Win32.RegistryView.Registry32)
						.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
				{
					if (ndpKey != null && ndpKey.GetValue("Release") != null)
					{
						// Release is read as a DWORD and stored as decimal text.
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
