using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Участники, средства идентификации и место назначения товарной партии книжки МДП.
    /// </summary>
    public partial class ShipmentInfo
    {
        public Declarant Consignor { get; set; } = new Declarant();

        public Declarant Consignee { get; set; } = new Declarant();

        public BindingList<IdentityMarkInfo> IdentityMark { get; } = new BindingList<IdentityMarkInfo>();

        public DestinationInfo Destination { get; set; } = new DestinationInfo();

        public bool ContainerIndicator { get; set; }

        public string ContainerID { get; set; }

        /// <summary>Убирает пустые средства идентификации, а в товарах - пустые строки их списков.</summary>
        public void RemoveBlankRows()
        {
            foreach (IdentityMarkInfo mark in IdentityMark.Where(m => m.IsEmpty()).ToList())
                IdentityMark.Remove(mark);
            foreach (MDPGoods goods in Goods)
                goods.RemoveBlankRows();
        }
    }
}
