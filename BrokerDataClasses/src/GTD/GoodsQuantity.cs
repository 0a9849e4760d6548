using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Количество товара в единице измерения.
    /// </summary>
    public class GoodsQuantity
    {
        public decimal QuantityGoods { get; set; }

        public CodeInfo Unit { get; set; } = new CodeInfo();
    }
}
