using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Лист изменений корректировки: дерево документа и его товаров (Add), которое показывает ChangeListWindow
    /// (узлы верхнего уровня — Next). Отмеченный узел отмечает и своего родителя (UpdateParent).
    /// </summary>
    public class ChangeListShow
    {
        public ChangeListShow()
        {
            Next = new BindingList<ChangeListShow>();
        }

        public string Name { get; private set; }

        public SaveObject Data { get; private set; }

        public ChangeListShow Parent { get; private set; }

        /// <summary>
        /// Узлы, вложенные в этот.
        /// </summary>
        public BindingList<ChangeListShow> Next { get; }

        public bool IsChecked { get; set; }

        public ChangeListShow Add(string name, SaveObject data)
        {
            var item = new ChangeListShow { Name = name, Data = data, Parent = this };
            Next.Add(item);
            return item;
        }

        /// <summary>
        /// Родитель отмечен, когда отмечен хотя бы один из его узлов.
        /// </summary>
        public void UpdateParent()
        {
            if (Parent != null)
                Parent.IsChecked = Parent.Next.Any(s => s.IsChecked);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
