using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31.1: описание товара по позициям.
    /// </summary>
    public class GoodsGroupDescription
    {
        public string IPORegistryNumber { get; set; }

        public List<GoodsGroupInformation> List { get; set; } = new List<GoodsGroupInformation>();
    }
}
