using System.Linq;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Ключ для нового товара: на единицу больше наибольшего ключа товаров ДТ.
        /// </summary>
        public int GetNextGoodsKey()
        {
            return Goodys.Count == 0 ? 1 : Goodys.Max(g => g.Key) + 1;
        }
    }
}
