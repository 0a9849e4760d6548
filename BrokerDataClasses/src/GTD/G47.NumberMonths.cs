namespace BrokerDataClasses
{
    public partial class G47
    {
        private int fNumberMonths;

        /// <summary>
        /// Число календарных месяцев расчёта платежей графы (временный ввоз): общее для графы,
        /// заданное значение ставится каждой её строке.
        /// </summary>
        public int NumberMonths
        {
            get { return fNumberMonths; }
            set
            {
                fNumberMonths = value;
                foreach (G47Item item in List)
                {
                    item.NumberMonths = value;
                }
            }
        }
    }
}
