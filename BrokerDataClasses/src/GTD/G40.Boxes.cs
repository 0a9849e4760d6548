namespace BrokerDataClasses
{
    public partial class G40
    {
        /// <summary>
        /// Текст сведений СТЗ графы 31.11, собранный по графе 40 (ДТ второй редакции).
        /// </summary>
        public string StringValueSTZ { get; set; }
    }
}
