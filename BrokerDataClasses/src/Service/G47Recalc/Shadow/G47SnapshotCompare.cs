using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Итог сравнения двух снимков: расхождения по товарам.
    /// </summary>
    public class G47SnapshotCompare
    {
        public List<GoodyDiff> Goods { get; } = new List<GoodyDiff>();

        /// <summary>Товаров в первом (старом) снимке.</summary>
        public int GoodsCount { get; set; }

        /// <summary>Товаров первого снимка без расхождений.</summary>
        public int GoodsMatched { get; set; }

        public bool IsMatch
        {
            get { return Goods.Count == 0; }
        }

        public IEnumerable<GoodyDiff> AllDiffs()
        {
            return Goods.OrderBy(d => d.GoodyNum);
        }
    }
}
