/*
 * Holds one shipment's consignor, consignee, individual waybill number and goods list. ExpresDT
 * takes the first shipment's consignor and consignee names for its list columns.
 */
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.ExpresDT
{
    /// <summary>
    /// Отправка экспресс-ДТ: отправитель, получатель, индивидуальная накладная и её товары.
    /// </summary>
    public class ShipmentInfo : SaveObject
    {
        public ShipmentInfo()
        {
        }

        /// <summary>
        /// LoadDefaults passes the document here. Shipments read from XML get their MainObject from
        /// LoadXml instead.
        /// </summary>
        public ShipmentInfo(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public Declarant Consignor { get; set; } = new Declarant();

        public Declarant Consignee { get; set; } = new Declarant();

        private string fIndNakladnaya;
        /// <summary>Номер индивидуальной накладной.</summary>
        public string IndNakladnaya
        {
            get { return fIndNakladnaya; }
            set { fIndNakladnaya = value; DoPropertyChanged(nameof(IndNakladnaya)); }
        }

        /// <summary>
        /// Starts empty. GoodsQuantity and DocumentItemForAll walk this list directly.
        /// </summary>
        public BindingList<ExpresDTGoods> Goods { get; set; } = new BindingList<ExpresDTGoods>();
    }
}
