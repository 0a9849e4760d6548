namespace BrokerDataClasses
{
    public partial class G47Property
    {
        /// <summary>
        /// Код особенности уплаты основной строки акциза при полном освобождении для процедуры 77 (графа 37).
        /// </summary>
        public string G47_proc77 { get; set; }

        /// <summary>
        /// То же для процедуры 78.
        /// </summary>
        public string G47_proc78 { get; set; }
    }
}
