/*
 * Wraps List<T> so that adding, inserting, removing, clearing and sorting raise ListChanged after
 * the change is made. Single-item changes report ItemAdded or ItemDeleted with the item's index,
 * and bulk changes report Reset with index -1.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Список товаров документа: обычный List, который сообщает о добавлении и удалении товаров
    /// (страницы товаров подписываются на ListChanged, документ по нему перенумеровывает товары).
    /// Сообщают только вызовы через этот тип.
    /// </summary>
    public class GoodysList<T> : List<T>
    {
        public GoodysList()
        {
        }

        public GoodysList(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public event ListChangedEventHandler ListChanged;

        public new void Add(T item)
        {
            base.Add(item);
            // Count - 1 is the index the appended item has just taken, so adding to a list of 3
            // items reports index 3.
            OnListChanged(ListChangedType.ItemAdded, Count - 1);
        }

        public new void AddRange(IEnumerable<T> collection)
        {
            base.AddRange(collection);
            // The whole range is reported as one Reset rather than one event per item, so
            // subscribers get no per-item indexes.
            OnListChanged(ListChangedType.Reset, -1);
        }

        public new void Insert(int index, T item)
        {
            base.Insert(index, item);
            OnListChanged(ListChangedType.ItemAdded, index);
        }

        public new bool Remove(T item)
        {
            // Going through this type's RemoveAt raises exactly one ItemDeleted with the found
            // index; an item not in the list returns false and raises nothing.
            int index = IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public new void RemoveAt(int index)
        {
            base.RemoveAt(index);
            OnListChanged(ListChangedType.ItemDeleted, index);
        }

        public new int RemoveAll(System.Predicate<T> match)
        {
            int removed = base.RemoveAll(match);
            // Nothing is raised when no item matched, while Clear below raises Reset even on an
            // already empty list.
            if (removed > 0)
                OnListChanged(ListChangedType.Reset, -1);
            return removed;
        }

        public new void Clear()
        {
            base.Clear();
            OnListChanged(ListChangedType.Reset, -1);
        }

        public new void Sort(System.Comparison<T> comparison)
        {
            base.Sort(comparison);
            OnListChanged(ListChangedType.Reset, -1);
        }

        protected void OnListChanged(ListChangedType type, int index)
        {
            ListChanged?.Invoke(this, new ListChangedEventArgs(type, index));
        }
    }
}
