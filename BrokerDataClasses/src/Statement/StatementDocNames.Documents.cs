using System;
using System.Linq;

namespace BrokerDataClasses.Statement
{
    public static partial class StatementDocNames
    {
        /// <summary>
        /// Перечитывает наименования: те, что уже введены в графе 7 сохранённых заявлений, без повторов.
        /// </summary>
        public static void Load()
        {
            Load(Guid.Empty);
        }

        /// <summary>
        /// Наименования заявления id остаются в списке (visible) или уходят из него (заявление
        /// удалено): список перечитывается, скрытое заявление в него не входит.
        /// </summary>
        public static void SetVisible(Guid id, bool visible)
        {
            Load(visible ? Guid.Empty : id);
        }

        private static void Load(Guid hiddenId)
        {
            var names = Catalog.GetItems().Where(d => hiddenId == Guid.Empty || d.ID != hiddenId).SelectMany(d => d.G7DocList).Select(i => i.DocName)
                .Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().OrderBy(n => n).ToList();
            DocNames.Clear();
            DocNames.AddRange(names.Select(n => new DocName { Name = n }));
        }
    }
}
