using System;
using System.Collections.Generic;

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
    }
}
