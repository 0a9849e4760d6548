namespace BrokerDataClasses.KTS
{
    public partial class KTSGoody2
    {
        /// <summary>
        /// В товар внесены исправления (без них печатать КТС нечего).
        /// </summary>
        public bool IsCorrected { get; set; }
    }
}
