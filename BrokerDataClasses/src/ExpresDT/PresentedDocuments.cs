/*
 * Wraps a BindingList of presented documents and exposes HasItems, a flag raised through
 * PropertyChanged whenever the list changes.
 */
using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses.ExpresDT
{
    /// <summary>
    /// Представленные документы товара: список и признак, что он не пуст.
    /// </summary>
    public class PresentedDocuments : INotifyPropertyChanged
    {
        public PresentedDocuments()
        {
            // Any ListChanged, including edits inside an item, raises PropertyChanged for
            // HasItems, even when its value stays the same.
            List.ListChanged += (s, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasItems)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public BindingList<PresentedDocumentsItem> List { get; } = new BindingList<PresentedDocumentsItem>();

        public bool HasItems
        {
            get { return List.Count > 0; }
        }

        /// <summary>
        /// Убирает пустые строки.
        /// </summary>
        public void RemoveBlankRows()
        {
            // ToList snapshots the empty items first, since removing items while enumerating the
            // live list would throw.
            foreach (PresentedDocumentsItem item in List.Where(i => i.IsEmpty()).ToList())
                List.Remove(item);
        }
    }
}
