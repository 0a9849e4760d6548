using System;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class G44
    {
        /// <summary>
        /// Упорядочивает документы графы 44 по коду документа; документы с одним кодом сохраняют порядок.
        /// </summary>
        public void SortByCode()
        {
            var sorted = List.OrderBy(d => d.DocumentCode ?? string.Empty, StringComparer.Ordinal).ToList();
            List.Clear();
            List.AddRange(sorted);
        }
    }
}
