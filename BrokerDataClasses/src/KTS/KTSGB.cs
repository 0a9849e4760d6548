using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// Графа B корректировки таможенной стоимости: записи платежей и их итог.
    /// </summary>
    public class KTSGB : SaveObject
    {
        private decimal fTotalAmount;

        public KTSGB()
        {
            List.ListChanged += (s, e) => DoPropertyChanged(nameof(HasData));
        }

        public KTSGB(SaveObject mainObject) : this()
        {
            MainObject = mainObject;
        }

        public BindingList<KTSGBItem> List { get; set; } = new BindingList<KTSGBItem>();

        /// <summary>
        /// Итог графы; CalcTotalAmount пересчитывает его по записям, его можно и ввести.
        /// </summary>
        public decimal TotalAmount
        {
            get { return fTotalAmount; }
            set { fTotalAmount = value; DoPropertyChanged(nameof(TotalAmount)); }
        }

        /// <summary>
        /// В графе есть записи.
        /// </summary>
        public bool HasData
        {
            get { return List.Count > 0; }
        }

        public void CalcTotalAmount()
        {
            TotalAmount = List.Sum(i => i.PaymentAmount);
        }
    }
}
