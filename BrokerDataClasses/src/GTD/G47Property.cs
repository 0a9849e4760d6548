namespace BrokerDataClasses
{
    /// <summary>
    /// Настройки графы 47 (AppData.Properties.G47).
    /// </summary>
    public partial class G47Property
    {
        /// <summary>
        /// Графа 47 пересчитывается сама после изменений, от которых зависят платежи.
        /// </summary>
        public bool AutoCalc { get; set; }
    }
}
