using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// Графа 47 корректировки таможенной стоимости: строки платежей и их итог (TotalAmount).
    /// </summary>
    public class KTSG47 : G47
    {
        public KTSG47()
        {
            List.ListChanged += (s, e) => DoPropertyChanged(nameof(TotalAmount));
        }

        public KTSG47(SaveObject mainObject) : this()
        {
            MainObject = mainObject;
        }

        /// <summary>
        /// Сумма платежей всех строк.
        /// </summary>
        public decimal TotalAmount
        {
            get { return List.Sum(i => i.PaymentAmount); }
        }
    }
}
