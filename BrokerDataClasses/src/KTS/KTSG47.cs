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
        private decimal fTotalAmount;

        public KTSG47()
        {
            List.ListChanged += (s, e) => TotalAmount = List.Sum(i => i.PaymentAmount);
        }

        public KTSG47(SaveObject mainObject) : this()
        {
            MainObject = mainObject;
        }

        /// <summary>
        /// Итог графы: сумма платежей строк, пересчитывается при их изменении; его можно и ввести.
        /// </summary>
        public decimal TotalAmount
        {
            get { return fTotalAmount; }
            set { fTotalAmount = value; DoPropertyChanged(nameof(TotalAmount)); }
        }
    }
}
