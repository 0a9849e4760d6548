using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    /// <summary>
    /// Графа B расчёта обеспечения уплаты: записи (List), строки результата в порядке показа
    /// (ResultList) и сумма к возврату с её валютой.
    /// </summary>
    public class GBPGC : GB
    {
        public GBPGC()
        {
            ResultListSync.Follow(List, ResultList);
        }

        public GBPGC(SaveObject mainObject) : this()
        {
            MainObject = mainObject;
        }

        public BindingList<GBItem> ResultList { get; set; } = new BindingList<GBItem>();

        public decimal ReturnAmount { get; set; }

        public string ReturnCurrency { get; set; }
    }
}
