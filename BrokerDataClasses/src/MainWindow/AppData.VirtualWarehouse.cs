namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Адрес сервиса виртуального склада. Stand-in: the repository holds no setting for it, so it is
        /// empty and the export to the warehouse stays hidden.
        /// </summary>
        public static string VirtualWarehouseUrl()
        {
            return string.Empty;
        }
    }
}
