using System.Collections.Generic;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Узел дерева «ТН ВЭД»: то, что выбирают в диалоге дерева и что отдаёт GetTnvedRecByCode.
    /// Записи справочника (sprTnvedRec) - его узлы; связи ставит sprTnved при загрузке.
    /// </summary>
    public abstract partial class sprTnvedTree : DateRangeDictionaryRecord
    {
        public abstract string Code { get; set; }

        public abstract string Name { get; set; }

        /// <summary>
        /// Узел с самым длинным кодом, которым начинается код этого узла; null у корня.
        /// </summary>
        public sprTnvedTree ParentRec { get; set; }

        /// <summary>
        /// Дочерние узлы по возрастанию кода; null, если их нет.
        /// </summary>
        public List<sprTnvedTree> Next { get; set; }

        /// <summary>
        /// Связывает узлы в дерево по кодам: родитель - ближайший узел, чей код - начало кода узла (короче его).
        /// </summary>
        public static void Link(IEnumerable<sprTnvedTree> nodes)
        {
            List<sprTnvedTree> sorted = new List<sprTnvedTree>();
            foreach (sprTnvedTree node in nodes)
            {
                node.ParentRec = null;
                node.Next = null;
                if (!string.IsNullOrEmpty(node.Code)) sorted.Add(node);
            }
            sorted.Sort((a, b) => string.CompareOrdinal(a.Code, b.Code));
            Stack<sprTnvedTree> path = new Stack<sprTnvedTree>();
            foreach (sprTnvedTree node in sorted)
            {
                while (path.Count > 0 && !IsChild(node, path.Peek())) path.Pop();
                if (path.Count > 0)
                {
                    node.ParentRec = path.Peek();
                    (node.ParentRec.Next ?? (node.ParentRec.Next = new List<sprTnvedTree>())).Add(node);
                }
                path.Push(node);
            }
        }

        private static bool IsChild(sprTnvedTree node, sprTnvedTree parent)
        {
            return node.Code.Length > parent.Code.Length && node.Code.StartsWith(parent.Code, System.StringComparison.Ordinal);
        }
    }
}
