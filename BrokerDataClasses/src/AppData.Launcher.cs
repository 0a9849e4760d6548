namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Программа запущена диспетчером программ (лаунчером) для одной из его инстанций.
        /// </summary>
        public static bool IsStartingFromLauncher { get; set; }

        /// <summary>
        /// Ключ реестра инстанции, как его передал лаунчер, например HKLM\Software\Sector\Inst2.
        /// </summary>
        public static string RegistryKeyFromLauncher { get; set; }

        /// <summary>
        /// Имя инстанции под ключом Sector, например Inst2: по нему инстанцию знает диспетчер программ.
        /// </summary>
        public static string InstanceRegistry { get; set; }
    }
}
