using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses
{
    /// <summary>
    /// Список результата графы 47/B корректировочных документов: строки, добавленные в List, в нём
    /// появляются (в конце), удалённые - исчезают; порядок строк результата меняется отдельно.
    /// </summary>
    internal static class ResultListSync
    {
        public static void Follow<T>(BindingList<T> list, BindingList<T> result)
        {
            foreach (T item in list.Where(i => !result.Contains(i)).ToList())
            {
                result.Add(item);
            }
            list.ListChanged += (s, e) =>
            {
                if (e.ListChangedType == ListChangedType.ItemChanged)
                {
                    return;
                }
                foreach (T item in result.Where(i => !list.Contains(i)).ToList())
                {
                    result.Remove(item);
                }
                foreach (T item in list.Where(i => !result.Contains(i)).ToList())
                {
                    result.Add(item);
                }
            };
        }
    }
}
