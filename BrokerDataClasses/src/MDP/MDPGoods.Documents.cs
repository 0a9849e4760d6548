/*
 * Extends a shipment goods item with its position in the shipment, a quantity in an additional
 * unit, document data, and separate lists for places and packing. The nested objects start
 * non-null, so the copy reader can descend into them without creating them.
 */
using BrokerDataClasses.ExpresDT;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Документы, упаковка и грузовые места товара книжки МДП.
    /// </summary>
    public partial class MDPGoods
    {
        /// <summary>Номер товара в партии (с 1).</summary>
        public int GoodyNum
        {
            get
            {
                // The owning shipment is found by scanning every shipment of the main document,
                // and the last one containing this item wins. The number is 0 when the main object
                // is not an MDP or no shipment holds the item. The third item of its shipment gets
                // 3.
                ShipmentInfo shipment = null;
                if (MainObject is MDP mdp)
                    foreach (ShipmentInfo s in mdp.ShipmentInfo)
                        if (s.Goods.Contains(this))
                            shipment = s;
                return shipment == null ? 0 : shipment.Goods.IndexOf(this) + 1;
            }
        }

        /// <summary>Количество в дополнительной единице и сама единица.</summary>
        public decimal Quantity { get; set; }

        public CodeInfo EdIzm { get; set; } = new CodeInfo();

        public string DocumentKind { get; set; }

        public string PrecedingDocumentNumber { get; set; }

        public string TTNNumber { get; set; }

        public string Language { get; set; }

        public PrecedingDocuments PrecedingDocuments { get; set; } = new PrecedingDocuments();

        public PresentedDocuments PresenredDocuments { get; set; } = new PresentedDocuments();

        public PackingInfo PlacesInfo { get; set; } = new PackingInfo();

        public PackingInfo PackingInfo { get; set; } = new PackingInfo();

        /// <summary>Убирает пустые строки списков товара.</summary>
        public void RemoveBlankRows()
        {
            // Each of the four lists removes its blank rows through its own RemoveBlankRows.
            PrecedingDocuments.RemoveBlankRows();
            PresenredDocuments.RemoveBlankRows();
            PlacesInfo.RemoveBlankRows();
            PackingInfo.RemoveBlankRows();
        }
    }
}
