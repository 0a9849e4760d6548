/*
 * Describes one machine through nested sections for processor, BIOS, logical disk, IDE controller,
 * base board, system and .NET. The constructor gives each instance a new random ID and then calls
 * Init, so a fresh object has every section except DotNet ready to fill. Init only creates
 * sections that are null, so calling it again keeps any values already set.
 */
using System;

namespace Stat.Contract
{
    public class HardwareInfo
    {
        public HardwareInfo()
        {
            // Because a new Guid is made per instance, two objects filled from the same machine
            // data still have different IDs unless ID is assigned afterwards.
            this.ID = Guid.NewGuid();
            Init();
        }

        /// <summary>
        /// This method is public and can be called again. It recreates any of the six sections that
        /// are null, for example on an object built without this constructor.
        /// </summary>
        public void Init()
        {
            if (this.IDEController == null)
            {
                this.IDEController = new IDEControllerInfo();
            }
            if (this.LogicalDisk == null)
            {
                this.LogicalDisk = new LogicalDiskInfo();
            }
            if (this.Processor == null)
            {
                this.Processor = new ProcessorInfo();
            }
            if (this.System == null)
            {
                this.System = new SystemInfo();
            }
            if (this.Bios == null)
            {
                this.Bios = new BiosInfo();
            }
            if (this.BaseBoard == null)
            {
                this.BaseBoard = new BaseBoardInfo();
            }
        }

        public Guid ID { get; set; }

        public string StationID { get; set; }

        public int Version { get; set; }

        public ProcessorInfo Processor { get; set; }

        public BiosInfo Bios { get; set; }

        public LogicalDiskInfo LogicalDisk { get; set; }

        public IDEControllerInfo IDEController { get; set; }

        public BaseBoardInfo BaseBoard { get; set; }

        /// <summary>
        /// Inside this class the simple name System refers to this property, so any fully qualified
        /// System reference written here would need the global:: prefix.
        /// </summary>
        public SystemInfo System { get; set; }

        /// <summary>
        /// Init never creates this section, so it stays null until it is assigned.
        /// </summary>
        public DotNetInfo DotNet { get; set; }

        public class ProcessorInfo
        {
            public string Caption { get; set; }
            public string Manufacturer { get; set; }
            public string ProcessorId { get; set; }
            public string Name { get; set; }
        }

        public class BiosInfo
        {
            public string Caption { get; set; }
            public string Manufacturer { get; set; }
        }

        public class LogicalDiskInfo
        {
            public string DeviceID { get; set; }
            public string VolumeSerialNumber { get; set; }
        }

        public class IDEControllerInfo
        {
            public string DeviceID { get; set; }
        }

        public class BaseBoardInfo
        {
            public string Manufacturer { get; set; }
            public string Product { get; set; }
            public string SerialNumber { get; set; }
            public string Version { get; set; }
        }

        public class SystemInfo
        {
            public string SerialNumber { get; set; }
            public string Version { get; set; }
            public string Organization { get; set; }
            public string OSArchitecture { get; set; }
            public string WindowsDirectory { get; set; }
            public string Name { get; set; }
        }

        public class DotNetInfo
        {
            public string Version { get; set; }
            public string Release { get; set; }
            public string SP { get; set; }
        }
    }
}
