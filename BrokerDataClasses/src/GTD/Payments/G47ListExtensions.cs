using System;
using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Обход строк графы 47 (G47.List - BindingList, чтобы таблицы видели добавление и удаление строк).
    /// </summary>
    public static class G47ListExtensions
    {
        public static void ForEach(this BindingList<G47Item> list, Action<G47Item> action)
        {
            foreach (G47Item item in list)
            {
                action(item);
            }
        }
    }
}
