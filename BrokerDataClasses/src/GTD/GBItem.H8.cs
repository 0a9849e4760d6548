using System.Linq;

namespace BrokerDataClasses
{
    public partial class GBItem
    {
        /// <summary>
        /// Сумма, уплаченная по строке ранее (по предыдущей декларации).
        /// </summary>
        public decimal PreviousAmount { get; set; }

        /// <summary>
        /// Сумма расшифровки сходится с суммой строки (строка без расшифровки - тоже).
        /// </summary>
        public bool SumDetailValid
        {
            get { return Details.Count == 0 || Details.Sum(d => d.PaymentAmount) == PaymentAmount; }
        }
    }
}
