using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 20: условия поставки.
    /// </summary>
    public partial class G20
    {
        public string Code { get; set; }

        /// <summary>
        /// Географический пункт (место) поставки.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Код местонахождения товаров на момент пересечения таможенной границы.
        /// </summary>
        public string PlacePer { get; set; }
    }
}
