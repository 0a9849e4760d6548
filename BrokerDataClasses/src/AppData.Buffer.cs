namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Буфер копирования строк граф между документами и товарами (например, список DocG40).
        /// </summary>
        public static object Buffer { get; set; }
    }
}
