using System;
using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses
{
    /// <summary>
    /// Уведомление к 130-му решению: декларант (графа 14), дата и товары ДТ, сгруппированные по подпунктам п. 6
    /// (а, б, ... л), которые пользователь проставил в окне выбора товаров.
    /// </summary>
    public class NotificationResolution130
    {
        public string Declarant { get; set; }

        public string OrganizationName { get; set; }

        public string DateText { get; set; }

        /// <summary>
        /// Сколько товаров выбрано для уведомления.
        /// </summary>
        public int SelectedGoodsCount { get; set; }

        public List<NotificationResolution130Block> Blocks { get; set; } = new List<NotificationResolution130Block>();

        /// <summary>
        /// Декларант из графы 14: наименование и БИН (ИИН); пусто, если графа не заполнена.
        /// </summary>
        public static string GetDeclarantG14(GTD gtd)
        {
            G14 g14 = gtd?.g14;
            if (g14 == null)
                return "";
            string name = string.IsNullOrEmpty(g14.OrganizationName) ? g14.ShortName ?? "" : g14.OrganizationName;
            return string.IsNullOrEmpty(g14.BIN) ? name : name + ", БИН/ИИН " + g14.BIN;
        }

        /// <summary>
        /// Блоки уведомления: по одному на каждый проставленный подпункт, по алфавиту подпунктов; в блоке — товары ДТ
        /// с этим подпунктом в порядке ДТ (номер товара — его место в ДТ, с 1).
        /// </summary>
        public static List<NotificationResolution130Block> BuildBlocks(GTD gtd, Dictionary<Guid, string> subpointByGoodId)
        {
            var goods = new List<Tuple<string, NotificationResolution130Goods>>();
            for (int i = 0; i < gtd.Goodys.Count; i++)
            {
                GTDGoody goody = gtd.Goodys[i];
                if (!subpointByGoodId.TryGetValue(goody.ID, out string subpoint) || string.IsNullOrEmpty(subpoint))
                    continue;
                goods.Add(Tuple.Create(subpoint, new NotificationResolution130Goods
                {
                    Num = i + 1,
                    Code = goody.g33,
                    Description = goody.g31?.GoodsGroupDescription?.GoodsDescription
                }));
            }
            return goods.GroupBy(g => g.Item1)
                .OrderBy(g => g.Key, StringComparer.Ordinal)
                .Select(g => new NotificationResolution130Block { Subpoint = g.Key, Goods = g.Select(s => s.Item2).ToList() })
                .ToList();
        }
    }
}
