using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses
{
    /// <summary>
    /// Товары ДТ так, как с ними работают страницы товаров: нумерация, списки товаров, итоги.
    /// </summary>
    public partial class GTD
    {
        /// <summary>
        /// Идёт удаление списочных товаров; страница списков не перестраивает номера.
        /// </summary>
        public bool fClearingList;

        private bool fIsLongOper;

        private GoodysList<GTDGoody> fGoodys;
        private GoodysList<GTDGoody> fListGoodys;

        /// <summary>
        /// Товары нумеруются при каждом добавлении и удалении: документ следит за списком, который
        /// ему присвоен (и после загрузки из XML).
        /// </summary>
        private GoodysList<GTDGoody> NumberedOnChange(GoodysList<GTDGoody> old, GoodysList<GTDGoody> list)
        {
            if (old != null)
                old.ListChanged -= Goodys_ListChanged;
            if (list != null)
                list.ListChanged += Goodys_ListChanged;
            return list;
        }

        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Товар, добавленный в документ, заполнен: с этого его ставки (НДС) выбираются.
            if (e.ListChangedType == ListChangedType.ItemAdded)
                ((GoodysList<GTDGoody>)sender)[e.NewIndex].IsLoaded = true;
            NumberGoodys();
            if (!IsDataLoading && !fIsLongOper)
                CalcG22();
            DoPropertyChanged(nameof(GoodyCount));
            DoPropertyChanged(nameof(DocumentCount));
        }

        /// <summary>
        /// Номер товара - его место в списке товаров (с 1). Списочный товар получает номер своего
        /// итогового товара и свой номер в его списке (по порядку списочных товаров).
        /// </summary>
        private void NumberGoodys()
        {
            NumberGoodys(Goodys, ListGoodys);
        }

        /// <summary>
        /// Нумерация товаров и списочных товаров документа (ДТ, расчёт обеспечения) по тому же правилу.
        /// </summary>
        internal static void NumberGoodys<T>(List<T> goodys, List<T> listGoodys) where T : GTDGoody
        {
            for (int i = 0; i < goodys.Count; i++)
                goodys[i].GoodyNum = i + 1;
            foreach (var list in listGoodys.GroupBy(s => s.TotalGoodyID))
            {
                T total = goodys.FirstOrDefault(s => s.ID == list.Key);
                int num = 0;
                foreach (T goody in list)
                {
                    goody.TotalGoodyNum = total == null ? 0 : total.GoodyNum;
                    goody.ElGoodyNum = ++num;
                }
            }
        }

        /// <summary>
        /// Графа 22: общая фактурная стоимость. Итоговые товары не считаются, вместо них
        /// считаются их списочные товары (как в разделении товаров по ВТО).
        /// </summary>
        private void CalcG22()
        {
            g22.Count = Goodys.Where(s => !s.IsTotalGoody).Sum(s => s.g42.Count) + ListGoodys.Sum(s => s.g42.Count);
        }

        /// <summary>
        /// Итоговый товар получает суммы своих списочных товаров: вес брутто (35), вес нетто (38),
        /// фактурную стоимость (42) и количество в доп. единицах (41).
        /// </summary>
        public void CalcSumListGoodys(Guid totalGoodyID)
        {
            GTDGoody total = Goodys.FirstOrDefault(s => s.ID == totalGoodyID);
            if (total == null)
                return;
            var list = ListGoodys.Where(s => s.TotalGoodyID == totalGoodyID).ToList();
            total.g35 = list.Sum(s => s.g35);
            total.g38 = list.Sum(s => s.g38);
            total.g42.Count = list.Sum(s => s.g42.Count);
            total.g41.CountValue = list.Any(s => s.g41.CountValue.HasValue) ? list.Sum(s => s.g41.CountValue ?? 0) : (decimal?)null;
            if (!IsDataLoading && !fIsLongOper)
                CalcG22();
        }

        /// <summary>
        /// Удаляет списочные товары итогового товара (перед удалением самого итогового товара).
        /// </summary>
        public void DeleteListGoodys(Guid totalGoodyID)
        {
            if (!ListGoodys.Any(s => s.TotalGoodyID == totalGoodyID))
                return;
            fClearingList = true;
            try
            {
                ListGoodys.RemoveAll(s => s.TotalGoodyID == totalGoodyID);
            }
            finally
            {
                fClearingList = false;
            }
            if (ListGoodys.Count == 0)
                NeedCloseTabListGoodys?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Создаёт список из товаров группы: на месте первого товара группы встаёт итоговый товар
        /// (копия первого с новым ID), все товары группы становятся его списочными товарами.
        /// Возвращает ID итогового товара.
        /// </summary>
        public Guid CreateListGoodys(GroupGoody group)
        {
            var goodys = Goodys.Where(s => !s.IsTotalGoody && IsGroupGoody(group, s)).ToList();
            if (goodys.Count == 0)
                return Guid.Empty;
            GTDGoody total = (GTDGoody)Activator.CreateInstance(goodys[0].GetType());
            total.Assign(goodys[0]);
            total.MainObject = this;
            total.ID = Guid.NewGuid();
            total.IsTotalGoody = true;
            total.IsListGoodys = false;
            total.TotalGoodyID = Guid.Empty;
            Goodys.Insert(Goodys.IndexOf(goodys[0]), total);
            foreach (GTDGoody goody in goodys)
            {
                if (goody.ID == Guid.Empty)
                    goody.ID = Guid.NewGuid();
                goody.IsListGoodys = true;
                goody.TotalGoodyID = total.ID;
                Goodys.Remove(goody);
                ListGoodys.Add(goody);
            }
            CalcSumListGoodys(total.ID);
            return total.ID;
        }

        /// <summary>
        /// Товар входит в группу по тем же полям, по которым окно группировки собирает группы;
        /// признаки ограничения - с даты начала их применения.
        /// </summary>
        private bool IsGroupGoody(GroupGoody group, GTDGoody goody)
        {
            bool useRestrictionSign = gA.Date.Date >= AppData.Properties.G33Property.StartDateTimeOfUseRestrictionSign.Date;
            return goody.g33 == group.G33
                && goody.g33_1_3 == group.G33_1_3
                && (goody.TnvedDopCode ?? "") == (group.TnvedDopCode ?? "")
                && (goody.g34.Code ?? "") == (group.G34 ?? "")
                && goody.g36.Tax.Code == group.PrefSbor
                && goody.g36.Duty.Code == group.PrefDuty
                && goody.g36.Excise.Code == group.PrefExcise
                && goody.g36.NDS.Code == group.PrefNDS
                && (goody.g31.GoodsGroupDescription.IPORegistryNumber ?? "") == (group.IPORegistryNumber ?? "")
                && goody.g47.IsCombineDutyAdvalor == group.IsDutyAdvalor
                && (!useRestrictionSign
                    || ((goody.RestrictionSign ?? "") == (group.RestrictionSign ?? "")
                        && (goody.RestrictionSign_lorlavio ?? "") == (group.RestrictionSign_lorlavio ?? "")));
        }

        /// <summary>
        /// Начинает длительную операцию над товарами: итоги документа не пересчитываются при каждом
        /// изменении. Возвращает true, если операцию начал этот вызов.
        /// </summary>
        public bool StartLongOperWith47()
        {
            if (fIsLongOper)
                return false;
            fIsLongOper = true;
            return true;
        }

        /// <summary>
        /// Завершает длительную операцию, начатую вызовом с результатом started, и пересчитывает
        /// итоги, зависящие от граф 42 и 45 товаров.
        /// </summary>
        public void EndLongOperChangeg42g45(bool started)
        {
            if (!started)
                return;
            fIsLongOper = false;
            foreach (GTDGoody total in Goodys.Where(s => s.IsTotalGoody).ToList())
                CalcSumListGoodys(total.ID);
            CalcG22();
        }

        /// <summary>
        /// Пересчёт графы 47 всех товаров и списочных товаров.
        /// </summary>
        public void ReCalcG47()
        {
            foreach (GTDGoody goody in Goodys.Concat(ListGoodys).ToList())
                goody.CalcG47Lines();
        }

        /// <summary>
        /// Запрос пересчёта графы 47 всех товаров (новый механизм пересчёта); forceFullReassign -
        /// пересчитать и заново назначить все строки, а не только изменившиеся.
        /// </summary>
        public void RequestG47RecalcNew(bool forceFullReassign)
        {
            foreach (GTDGoody goody in Goodys.Concat(ListGoodys).ToList())
                goody.RequestG47Recalc(forceFullReassign);
        }
    }
}
