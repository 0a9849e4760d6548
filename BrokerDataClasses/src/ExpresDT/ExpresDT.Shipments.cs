/*
 * Holds the document's shipments, each with its own goods list. GoodsQuantity totals goods across
 * all shipments. DocumentItemForAll copies one presented document into every other goods line.
 */
using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses.ExpresDT
{
    public partial class ExpresDT
    {
        /// <summary>Отправки (индивидуальные накладные) с их товарами.</summary>
        public BindingList<ShipmentInfo> ShipmentInfo { get; set; } = new BindingList<ShipmentInfo>();

        /// <summary>Число товаров во всех отправках.</summary>
        [Sector.Core.NeedSave]
        public int GoodsQuantity
        {
            // Sums Goods.Count over the shipments: shipments with 2 and 3 goods give 5, and no
            // shipments give 0.
            get { return ShipmentInfo.Sum(s => s.Goods.Count); }
        }

        /// <summary>
        /// Копирует представленный документ товара (shipmentIndex, goodyIndex) во все остальные товары.
        /// </summary>
        public void DocumentItemForAll(PresentedDocumentsItem item, int shipmentIndex, int goodyIndex)
        {
            for (int s = 0; s < ShipmentInfo.Count; s++)
            {
                for (int g = 0; g < ShipmentInfo[s].Goods.Count; g++)
                {
                    // Skips the source position so the goods line the item came from doesn't get
                    // it a second time.
                    if (s == shipmentIndex && g == goodyIndex)
                        continue;
                    // Each target gets its own new item, created with the source's MainObject and
                    // filled by Assign, so editing one goods line's copy leaves the others alone.
                    var copy = new PresentedDocumentsItem(item.MainObject);
                    copy.Assign(item);
                    // Appends without replacing: earlier documents stay, and calling again adds
                    // another copy.
                    ShipmentInfo[s].Goods[g].PresenredDocuments.List.Add(copy);
                }
            }
        }
    }
}
