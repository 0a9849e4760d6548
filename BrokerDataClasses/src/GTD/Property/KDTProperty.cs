namespace BrokerDataClasses.Property
{
    /// <summary>
    /// Настройки КДТ.
    /// </summary>
    public class KDTProperty
    {
        /// <summary>
        /// Коды изменений КДТ показываются без предупреждения о справочнике (настройка ShowKDTCahngeCodes).
        /// </summary>
        public bool ShowKDTCahngeCodes { get; set; }
    }
}
