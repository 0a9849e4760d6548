using System.Linq;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Редакции формы декларации (значения Resolution).
        /// </summary>
        public static class GTDResolution
        {
            public const int res0 = 0;

            public const int res1 = 1;

            public const int res2 = 2;
        }

        /// <summary>
        /// Пересобирает текст графы 31 всех товаров и списочных товаров для текущей резолюции.
        /// </summary>
        public void RecalcG31StringsForResolution()
        {
            foreach (GTDGoody goody in Goodys.Concat(ListGoodys))
                goody.g31.ReCalcStringValue();
        }
    }
}
