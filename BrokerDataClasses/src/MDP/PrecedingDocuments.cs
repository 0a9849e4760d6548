using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Предшествующие документы книжки МДП или товара: список и признак, что он не пуст.
    /// </summary>
    public class PrecedingDocuments : INotifyPropertyChanged
    {
        public PrecedingDocuments()
        {
            List.ListChanged += (s, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasItems)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public BindingList<PrecedingDocumentItem> List { get; } = new BindingList<PrecedingDocumentItem>();

        public bool HasItems
        {
            get { return List.Count > 0; }
        }

        /// <summary>Убирает пустые строки.</summary>
        public void RemoveBlankRows()
        {
            foreach (PrecedingDocumentItem item in List.Where(i => i.IsEmpty()).ToList())
                List.Remove(item);
        }
    }
}
