using System;
using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Списочных товаров не осталось: вкладку списков товаров надо закрыть.
        /// </summary>
        public event EventHandler NeedCloseTabListGoodys;

        /// <summary>
        /// Преобразует списки товаров обратно в отдельные товары: на месте каждого итогового товара
        /// встают его списочные товары (в своём порядке), итоговый товар удаляется. При recalcG47
        /// графа 47 пересчитывается (КДТ переносит свои строки графы 47 сама и передаёт false).
        /// </summary>
        public void CreateDobavLists(bool recalcG47 = true)
        {
            fClearingList = true;
            try
            {
                foreach (GTDGoody total in Goodys.Where(s => s.IsTotalGoody).ToList())
                {
                    int index = Goodys.IndexOf(total);
                    List<GTDGoody> list = GetListGoodysByTotalID(total.ID);
                    Goodys.Remove(total);
                    foreach (GTDGoody goody in list)
                    {
                        ListGoodys.Remove(goody);
                        goody.IsListGoodys = false;
                        goody.TotalGoodyID = Guid.Empty;
                        goody.MainObject = this;
                        if (goody.Key == 0)
                            goody.Key = GetNextGoodsKey();
                        Goodys.Insert(index++, goody);
                    }
                    total.MainObject = null;
                }
                // Списочные товары без итогового товара тоже становятся отдельными товарами.
                foreach (GTDGoody goody in ListGoodys.ToList())
                {
                    ListGoodys.Remove(goody);
                    goody.IsListGoodys = false;
                    goody.TotalGoodyID = Guid.Empty;
                    goody.MainObject = this;
                    Goodys.Add(goody);
                }
            }
            finally
            {
                fClearingList = false;
            }
            IsListGoodys = false;
            if (recalcG47 && AutoCalcG47)
                ReCalcG47();
        }
    }
}
