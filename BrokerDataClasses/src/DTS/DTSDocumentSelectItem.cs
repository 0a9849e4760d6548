/*
 * Wraps a graph-44 document as a selectable row for a selection window. The selection mark lives
 * only in the row, while code, name, number and date pass straight through to the wrapped
 * document, so edits here change that document itself; each setter raises PropertyChanged so bound
 * views refresh.
 */
using System;
using System.ComponentModel;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Строка окна выбора документов ДТС: документ графы 44 (Source) и отметка, что он выбран;
    /// код, наименование, номер и дата читаются и пишутся прямо в документ.
    /// </summary>
    public class DTSDocumentSelectItem : INotifyPropertyChanged
    {
        private bool fIsSelected;

        public DTSDocumentSelectItem(G44_Data source, bool isSelected)
        {
            Source = source;
            // Sets the field directly, so the initial selection raises no PropertyChanged.
            fIsSelected = isSelected;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public G44_Data Source { get; private set; }

        public bool IsSelected
        {
            get { return fIsSelected; }
            set
            {
                // Assigning the same value returns early and raises no event.
                if (fIsSelected == value)
                    return;
                fIsSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public string DocumentCode
        {
            get { return Source.DocumentCode; }
            // Unlike IsSelected, these pass-through setters raise the event even when the value is
            // unchanged.
            set { Source.DocumentCode = value; OnPropertyChanged(nameof(DocumentCode)); }
        }

        public string DocumentName
        {
            get { return Source.DocumentName; }
            set { Source.DocumentName = value; OnPropertyChanged(nameof(DocumentName)); }
        }

        public string DocumentNum
        {
            get { return Source.DocumentNum; }
            set { Source.DocumentNum = value; OnPropertyChanged(nameof(DocumentNum)); }
        }

        public DateTime DocumentDate
        {
            get { return Source.DocumentDate; }
            set { Source.DocumentDate = value; OnPropertyChanged(nameof(DocumentDate)); }
        }

        /// <summary>В документе ничего не заполнено.</summary>
        public bool IsEmpty()
        {
            // A row with no source counts as empty; otherwise the document decides.
            return Source == null || Source.IsEmpty();
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
