using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Порядки полей описания товара по кодам ТН ВЭД (в памяти программы).
    /// </summary>
    public class TnvedGoodsInfoOrderList
    {
        private readonly Dictionary<string, GoodsInfoOrder> fOrders = new Dictionary<string, GoodsInfoOrder>();

        /// <summary>
        /// Порядок для кода; для нового кода - порядок по умолчанию.
        /// </summary>
        public GoodsInfoOrder GetGoodsInfoOrder(string tnved)
        {
            GoodsInfoOrder order;
            if (!fOrders.TryGetValue(tnved, out order))
            {
                order = new GoodsInfoOrder { Tnved = tnved };
                fOrders.Add(tnved, order);
            }
            return order;
        }
    }
}
