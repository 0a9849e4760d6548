using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31.1: описание товара по позициям.
    /// </summary>
    public partial class GoodsGroupDescription
    {
        public string IPORegistryNumber { get; set; }

        /// <summary>
        /// Описание товара, набранное одним текстом (текстовый редактор описания графы 31).
        /// </summary>
        public string ListString { get; set; }

        public System.ComponentModel.BindingList<GoodsGroupInformation> List { get; set; } = new System.ComponentModel.BindingList<GoodsGroupInformation>();
    }
}
