using System;
using System.Linq;

namespace BrokerDataClasses.KDT
{
    public partial class KDT
    {
        /// <summary>
        /// КДТ по декларации: товары и списочные товары ДТ переносятся товарами КДТ (копиями).
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            GTD dt = source as GTD;
            if (dt == null)
                return;
            Goodys.Clear();
            foreach (GTDGoody goody in dt.Goodys)
                Goodys.Add(CopyGoody(goody));
            ListGoodys.Clear();
            foreach (GTDGoody goody in dt.ListGoodys)
                ListGoodys.Add(CopyGoody(goody));
        }

        private KDTGoody CopyGoody(GTDGoody goody)
        {
            KDTGoody copy = new KDTGoody(this);
            copy.Assign(goody);
            copy.MainObject = this;
            copy.g47 = CorrectionG47(new G47Kdt(copy), goody.g47);
            return copy;
        }

        /// <summary>
        /// Итоговый товар и его списочные товары отмечаются изменёнными (список меняется).
        /// </summary>
        public void DoChangeTotalGoody(Guid totalGoodyID)
        {
            MarkChangedGoodPart_forGoody(s => s.ID == totalGoodyID);
            MarkChangedGoodPart_forListGoody(s => s.TotalGoodyID == totalGoodyID);
        }

        /// <summary>
        /// Отмечает изменёнными (к печати) товары, подходящие под условие.
        /// </summary>
        public void MarkChangedGoodPart_forGoody(Func<GTDGoody, bool> condition)
        {
            foreach (KDTGoody goody in Goodys.OfType<KDTGoody>().Where(condition))
                goody.NeedPrint = true;
        }

        /// <summary>
        /// Отмечает изменёнными (к печати) списочные товары, подходящие под условие.
        /// </summary>
        public void MarkChangedGoodPart_forListGoody(Func<GTDGoody, bool> condition)
        {
            foreach (KDTGoody goody in ListGoodys.OfType<KDTGoody>().Where(condition))
                goody.NeedPrint = true;
        }
    }
}
