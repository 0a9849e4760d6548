using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    /// <summary>
    /// Графа 47 расчёта обеспечения уплаты: строки прежнего расчёта (PreviousList), текущие (List)
    /// и строки результата в порядке показа (ResultList).
    /// </summary>
    public partial class G47PGC : G47
    {
        public G47PGC()
        {
            ResultListSync.Follow(List, ResultList);
        }

        public G47PGC(SaveObject mainObject) : this()
        {
            MainObject = mainObject;
        }

        public BindingList<G47Item> PreviousList { get; set; } = new BindingList<G47Item>();

        public BindingList<G47Item> ResultList { get; set; } = new BindingList<G47Item>();
    }
}
