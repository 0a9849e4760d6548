using System.ComponentModel;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Графа B корректировки: записи (List), строки результата в порядке показа (ResultList) и
    /// сумма к возврату с её валютой.
    /// </summary>
    public class GBKdt : GB
    {
        public GBKdt()
        {
            ResultListSync.Follow(List, ResultList);
        }

        public GBKdt(SaveObject mainObject) : this()
        {
            MainObject = mainObject;
        }

        [XmlIgnore]
        public BindingList<GBItem> ResultList { get; set; } = new BindingList<GBItem>();

        public decimal ReturnAmount { get; set; }

        public string ReturnCurrency { get; set; }
    }
}
