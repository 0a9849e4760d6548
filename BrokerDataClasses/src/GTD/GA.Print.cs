namespace BrokerDataClasses
{
    public partial class GA
    {
        /// <summary>
        /// Дата ставится из окна присвоения номера ДТ (пока идёт присвоение).
        /// </summary>
        public bool IsSetDateFromSetNumDT { get; set; }

        /// <summary>
        /// Строка графы А строится при чтении StringValue из TO, даты и номера: пересчитывать нечего.
        /// </summary>
        public void ReCalcStringValue()
        {
        }
    }
}
