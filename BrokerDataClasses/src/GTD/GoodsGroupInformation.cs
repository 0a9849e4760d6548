using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Позиция описания товара в графе 31.1.
    /// </summary>
    public partial class GoodsGroupInformation
    {
        public string GoodsName { get; set; }

        public string Manufacturer { get; set; }

        public string TradeMark { get; set; }

        public string GoodsMark { get; set; }

        public string GoodsModel { get; set; }

        public string GoodsMarking { get; set; }

        public string MarkCode { get; set; }

        public decimal Quantity { get; set; }

        public Unit Unit { get; set; } = new Unit();

        /// <summary>
        /// Количество с единицей измерения для списка позиций («2 ШТ»); единица - краткое
        /// наименование, иначе наименование или код. Без количества и единицы - пусто.
        /// </summary>
        [XmlIgnore]
        public string QuantityName
        {
            get
            {
                string unit = new[] { Unit?.ShortName, Unit?.Name, Unit?.Code }.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
                string quantity = Quantity == 0m && unit == null ? null : Quantity.Normalize().ToString();
                return string.Join(" ", new[] { quantity, unit?.Trim() }.Where(s => !string.IsNullOrEmpty(s)));
            }
        }
    }
}
