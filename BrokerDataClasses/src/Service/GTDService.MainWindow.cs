using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KTS;
using Sector.Core;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Службы ДТ главного окна: копия декларации и объединение её с КДТ и КТС.
    /// </summary>
    public static partial class GTDService
    {
        /// <summary>
        /// Копия декларации (все графы и товары - своими копиями) под новым ключом, ещё не
        /// сохранённая. isLoaded - копия считается загруженной (пересчёты при правке идут).
        /// </summary>
        public static GTD GetClone(GTD source, bool isLoaded = true)
        {
            GTD clone = new GTD { IsDataLoading = true, IsLoadCurrencyList = false };
            DocumentXml.Load(clone, DocumentXml.Build(source));
            clone.LinkLoadedGoodys();
            clone.ID = Guid.NewGuid();
            clone.IsDataLoading = false;
            clone.IsLoadCurrencyList = source.IsLoadCurrencyList;
            clone.IsLoaded = isLoaded;
            return clone;
        }

        /// <summary>
        /// Декларация получает товары КДТ (или КДТ/КТС) после корректировки: их графы, строки
        /// графы 47 в порядке результата и подробности подсчёта графы B.
        /// </summary>
        public static void MergeWithKDT(GTD dt, GTD kdt)
        {
            dt.Goodys.Clear();
            foreach (GTDGoody goody in kdt.Goodys)
                dt.Goodys.Add(CopyKdtGoody(dt, goody));
            dt.ListGoodys.Clear();
            foreach (GTDGoody goody in kdt.ListGoodys)
                dt.ListGoodys.Add(CopyKdtGoody(dt, goody));
            dt.gB.List.Clear();
            foreach (GBItem item in kdt.gB.List)
                dt.gB.List.Add(CopyAs(item, new GBItem(dt.gB)));
            dt.gB.ReCalcStringValue();
        }

        private static GTDGoody CopyKdtGoody(GTD dt, GTDGoody goody)
        {
            GTDGoody copy = new GTDGoody(dt);
            copy.Assign(goody);
            copy.MainObject = dt;
            G47Kdt g47 = goody.g47 as G47Kdt;
            copy.g47 = CopyG47(copy, g47 != null ? g47.ResultList : goody.g47.List, goody.g47.IsCombineDutyAdvalor);
            return copy;
        }

        /// <summary>
        /// Декларация получает из КТС стоимости и вес нетто товаров после корректировки и их
        /// строки графы 47 (товары - по порядку, списочные товары - по порядку).
        /// </summary>
        public static void MergeWithKTS(GTD dt, KTS2 kts)
        {
            MergeKtsGoodys(dt.Goodys, kts.Goodys);
            MergeKtsGoodys(dt.ListGoodys, kts.ListGoodys);
        }

        private static void MergeKtsGoodys(IList<GTDGoody> dtGoodys, IEnumerable<KTSGoody2> ktsGoodys)
        {
            int i = 0;
            foreach (KTSGoody2 goody in ktsGoodys)
            {
                if (i >= dtGoodys.Count)
                    break;
                GTDGoody target = dtGoodys[i++];
                target.g42.Count = goody.InvoicedCost;
                target.g45 = goody.CustomsCost;
                target.g38 = goody.NetWeightQuantity;
                if (goody.G47.List.Count > 0)
                    target.g47 = CopyG47(target, goody.G47.List, goody.G47.IsCombineDutyAdvalor);
            }
        }

        /// <summary>
        /// Декларация большая - как большой файл у FileService: её XML в UTF-16 больше 60 МБ.
        /// </summary>
        public static bool IsLarge(GTD gtd)
        {
            return DocumentXml.Build(gtd).Length * 2 > 62914560;
        }

        private static G47 CopyG47(GTDGoody owner, IEnumerable<G47Item> items, bool combineDutyAdvalor)
        {
            G47 g47 = new G47(owner) { IsCombineDutyAdvalor = combineDutyAdvalor };
            foreach (G47Item item in items)
                g47.List.Add(CopyAs(item, new G47Item(g47)));
            return g47;
        }

        /// <summary>
        /// Значения свойств типа приёмника (без владельца) переносятся из источника того же или
        /// производного типа: строка графы документа-основания становится строкой ДТ.
        /// </summary>
        private static T CopyAs<T>(T source, T target) where T : SaveObject
        {
            foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetSetMethod() != null
                    && property.GetIndexParameters().Length == 0 && property.Name != nameof(SaveObject.MainObject))
                    property.SetValue(target, property.GetValue(source, null), null);
            }
            return target;
        }
    }
}
