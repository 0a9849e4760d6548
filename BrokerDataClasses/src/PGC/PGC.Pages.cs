using System;
using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        private GoodysList<PGCGoody> fGoodys;
        private GoodysList<PGCGoody> fListGoodys;

        /// <summary>
        /// Товары расчёта обеспечения; номер товара - его место в списке (с 1).
        /// </summary>
        public GoodysList<PGCGoody> Goodys
        {
            get { return fGoodys ?? (Goodys = new GoodysList<PGCGoody>()); }
            set { fGoodys = Numbered(fGoodys, value); }
        }

        /// <summary>
        /// Списочные товары.
        /// </summary>
        public GoodysList<PGCGoody> ListGoodys
        {
            get { return fListGoodys ?? (ListGoodys = new GoodysList<PGCGoody>()); }
            set { fListGoodys = Numbered(fListGoodys, value); }
        }

        private GoodysList<PGCGoody> Numbered(GoodysList<PGCGoody> old, GoodysList<PGCGoody> list)
        {
            if (old != null)
                old.ListChanged -= Goodys_ListChanged;
            if (list != null)
                list.ListChanged += Goodys_ListChanged;
            return list;
        }

        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            for (int i = 0; i < Goodys.Count; i++)
                Goodys[i].GoodyNum = i + 1;
            foreach (var list in ListGoodys.GroupBy(s => s.TotalGoodyID))
            {
                PGCGoody total = Goodys.FirstOrDefault(s => s.ID == list.Key);
                int num = 0;
                foreach (PGCGoody goody in list)
                {
                    goody.TotalGoodyNum = total == null ? 0 : total.GoodyNum;
                    goody.ElGoodyNum = ++num;
                }
            }
        }

        /// <summary>
        /// Расчёт обеспечения по декларации: товары и списочные товары ДТ переносятся копиями.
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

        private PGCGoody CopyGoody(GTDGoody goody)
        {
            PGCGoody copy = new PGCGoody(this);
            copy.Assign(goody);
            copy.MainObject = this;
            return copy;
        }

        /// <summary>
        /// Удаляет списочные товары итогового товара (перед удалением самого итогового товара).
        /// </summary>
        public void DeleteListGoodys(Guid totalGoodyID)
        {
            ListGoodys.RemoveAll(s => s.TotalGoodyID == totalGoodyID);
        }
    }
}
