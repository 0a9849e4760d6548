using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Транспорт книжки МДП: вид транспорта, страна, число ТС и сами ТС.
    /// </summary>
    public class MDPTransport : SaveObject
    {
        public string TransportModeCode { get; set; }

        public string TransportNationalCode { get; set; }

        public int TransportMeansQuantiry { get; set; }

        public BindingList<TransportItem> List { get; } = new BindingList<TransportItem>();

        /// <summary>Убирает пустые строки.</summary>
        public void RemoveBlankRows()
        {
            foreach (TransportItem item in List.Where(i => i.IsEmpty()).ToList())
                List.Remove(item);
        }
    }
}
