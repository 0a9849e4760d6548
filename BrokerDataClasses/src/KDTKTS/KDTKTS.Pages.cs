using System;
using System.Linq;

namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTS
    {
        /// <summary>
        /// Отмечает изменёнными (к печати) товары, подходящие под условие.
        /// </summary>
        public void MarkChangedGoodPart_forGoody(Func<KDTKTSGoody, bool> condition)
        {
            foreach (KDTKTSGoody goody in Goodys.Where(condition))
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
