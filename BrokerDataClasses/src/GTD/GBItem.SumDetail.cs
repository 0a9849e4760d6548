using System.Linq;

namespace BrokerDataClasses
{
    public partial class GBItem
    {
        /// <summary>
        /// Разбивка платежа по датам сходится: записей нет или их суммы дают сумму платежа по ДТ.
        /// </summary>
        public bool SumDetailValid
        {
            get { return Details.Count == 0 || Details.Sum(d => d.PaymentAmount) == SumDT; }
        }
    }
}
