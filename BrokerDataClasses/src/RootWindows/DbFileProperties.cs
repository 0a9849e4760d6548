namespace BrokerDataClasses
{
    /// <summary>
    /// Файлы базы SQL Server.
    /// </summary>
    public class DbFileProperties
    {
        /// <summary>
        /// Тип файла, как в sys.master_files.type: 0 - данные, 1 - журнал.
        /// </summary>
        public enum DbFileType
        {
            Data = 0,
            Log = 1,
        }
    }
}
