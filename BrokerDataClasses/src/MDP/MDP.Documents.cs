/*
 * Holds TIR carnet header fields and copies one goods item's document to every other goods item
 * across all shipments. Both DocumentItemForAll overloads build a fresh copy for each target
 * through Assign and append it to that goods item's list. ForOtherGoods walks ShipmentInfo by
 * index and skips only the source position.
 */
using System;
using System.Xml.Serialization;
using BrokerDataClasses.ExpresDT;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Графы книжки МДП, которые правят её страницы (Broker.MDP.MDPMain2, MDPDopList2).
    /// </summary>
    public partial class MDP
    {
        /// <summary>Заново привязать страницы к партиям и товарам (их списки заменены).</summary>
        public event EventHandler ResetBindingMDP;

        public string CustomsProcedure { get; set; }

        /// <summary>Направление перемещения: "E" - экспорт, "I" - импорт.</summary>
        public string TransitDirectionCode { get; set; }

        public int SpecificationListNumber { get; set; }

        public int ShipSpecifGoodsQuantity { get; set; }

        public string Language { get; set; }

        public int TotalPageNumber { get; set; }

        public int TotalPackageNumber { get; set; }

        public decimal TotalInvocesCost { get; set; }

        public int TIRWhitePageNumber { get; set; }

        public MDPCarrier Carrier { get; set; } = new MDPCarrier();

        public Declarant Declarant { get; set; } = new Declarant();

        public MDPDriver Driver { get; set; } = new MDPDriver();

        public MDPForwarder Forwarder { get; set; } = new MDPForwarder();

        public MDPTransport Transport { get; set; } = new MDPTransport();

        public PrecedingDocuments PrecedingDocuments { get; set; } = new PrecedingDocuments();

        public PresentedDocuments PresenredDocuments { get; set; } = new PresentedDocuments();

        /// <summary>Страны отправления и назначения, валюта фактурной стоимости.</summary>
        public CodeInfo DispatchCountry { get; set; } = new CodeInfo();

        public CodeInfo DestinationCountry { get; set; } = new CodeInfo();

        public CodeInfo InvocesCostCurrency { get; set; } = new CodeInfo();

        /// <summary>Пункт пропуска на границе, предполагаемые дата и время прибытия.</summary>
        public Transit.BorderCustoms PBBorderCustoms { get; set; } = new Transit.BorderCustoms();

        public DateTime DateExpectedArrival { get; set; }

        /// <summary>
        /// The time is nullable while the date is not, so a date can be set without a time.
        /// </summary>
        public DateTime? TimeExpectedArrival { get; set; }

        /// <summary>Копирует предшествующий документ товара (shipmentIndex, goodyIndex) во все остальные товары.</summary>
        public void DocumentItemForAll(PrecedingDocumentItem item, int shipmentIndex, int goodyIndex)
        {
            ForOtherGoods(shipmentIndex, goodyIndex, goods =>
            {
                // Each target gets its own copy, so goods never share one list entry. The copy is
                // created with the source item's MainObject, not the target goods.
                var copy = new PrecedingDocumentItem(item.MainObject);
                copy.Assign(item);
                // Copies are appended and replace nothing, so a second call adds the document to
                // each other goods item again.
                goods.PrecedingDocuments.List.Add(copy);
            });
        }

        /// <summary>Копирует представленный документ товара (shipmentIndex, goodyIndex) во все остальные товары.</summary>
        public void DocumentItemForAll(PresentedDocumentsItem item, int shipmentIndex, int goodyIndex)
        {
            ForOtherGoods(shipmentIndex, goodyIndex, goods =>
            {
                var copy = new PresentedDocumentsItem(item.MainObject);
                copy.Assign(item);
                goods.PresenredDocuments.List.Add(copy);
            });
        }

        private void ForOtherGoods(int shipmentIndex, int goodyIndex, Action<MDPGoods> action)
        {
            // A negative index means no goods item is selected, and nothing is copied. A
            // non-negative index beyond the lists matches no position, so every goods item gets a
            // copy.
            if (shipmentIndex < 0 || goodyIndex < 0)
                return;
            for (int s = 0; s < ShipmentInfo.Count; s++)
            {
                for (int g = 0; g < ShipmentInfo[s].Goods.Count; g++)
                {
                    // Example: with source (0,1) and shipments of 2 and 1 goods, the targets are
                    // (0,0) and (1,0).
                    if (s != shipmentIndex || g != goodyIndex)
                        action(ShipmentInfo[s].Goods[g]);
                }
            }
        }
    }
}
