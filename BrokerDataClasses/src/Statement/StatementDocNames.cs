using System.Collections.Generic;

namespace BrokerDataClasses.Statement
{
    /// <summary>
    /// Стандартные наименования документов графы 7. Перечня в репозитории нет: список пуст,
    /// и выпадающий список предлагает только наименования, уже введённые в заявлении.
    /// </summary>
    public static partial class StatementDocNames
    {
        public static List<DocName> DocNames { get; } = new List<DocName>();
    }
}
