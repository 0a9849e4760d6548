using System;
using System.Linq;

namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTS
    {
        /// <summary>
        /// Графа 45а товара переносится во все товары и списочные товары.
        /// </summary>
        public void CopyG45aToAll(string g45a)
        {
            foreach (KDTKTSGoody goody in Goodys.Concat(ListGoodys).OfType<KDTKTSGoody>())
                goody.G45a = g45a;
        }

        /// <summary>
        /// Отмечает изменёнными (к печати) товары, подходящие под условие.
        /// </summary>
        public void MarkChangedGoodPart_forGoody(Func<KDTKTSGoody, bool> condition)
        {
            foreach (KDTKTSGoody goody in Goodys.OfType<KDTKTSGoody>().Where(condition))
                goody.NeedPrint = true;
        }

        /// <summary>
        /// Отмечает изменёнными (к печати) списочные товары, подходящие под условие.
        /// </summary>
        public void MarkChangedGoodPart_forListGoody(Func<KDTKTSGoody, bool> condition)
        {
            foreach (KDTKTSGoody goody in ListGoodys.OfType<KDTKTSGoody>().Where(condition))
                goody.NeedPrint = true;
        }
    }
}
