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
            var names = Catalog.GetItems().SelectMany(d => d.G7DocList).Select(i => i.DocName)
                .Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().OrderBy(n => n).ToList();
            DocNames.Clear();
            DocNames.AddRange(names.Select(n => new DocName { Name = n }));
        }
    }
}
