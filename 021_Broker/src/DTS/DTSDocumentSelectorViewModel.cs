/*
 * Keeps a list of document items and tracks one of them as the current document. It exposes that
 * document's code, name, number and date as editable properties for a form. The constructor
 * attaches weak PropertyChangedEventManager handlers to every item and picks the first checked
 * item, or else the first item. The add, remove and bulk-check operations repeat that choice
 * whenever the current item is no longer in the list. The Manual* setters trim and upper-case text
 * and store a missing date as DateTime.MinValue. Changes made on the item itself to those four
 * fields are re-raised as Manual* notifications so bound editors refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using BrokerDataClasses;
using BrokerDataClasses.DTS;

namespace Broker.DTS
{
    internal sealed class DTSDocumentSelectorViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for SelectedDocument; it is null while the list is empty.
        /// </summary>
        private DTSDocumentSelectItem _selectedDocument;

        public DTSDocumentSelectorViewModel(BindingList<DTSDocumentSelectItem> documents)
        {
            // A null list is replaced by an empty one, so no later method has to null-check
            // Documents.
            Documents = documents ?? new BindingList<DTSDocumentSelectItem>();

            foreach (var document in Documents)
            {
                Subscribe(document);
            }

            // Runs after every item is subscribed, so edits on the default item are forwarded from
            // the start.
            SelectedDocument = GetDefaultDocument();
        }

        public BindingList<DTSDocumentSelectItem> Documents { get; }

        public DTSDocumentSelectItem SelectedDocument
        {
            get
            {
                return _selectedDocument;
            }
            private set
            {
                // This is a reference comparison, so re-assigning the current item raises nothing,
                // while a distinct but equal item still counts as a change.
                if (ReferenceEquals(_selectedDocument, value))
                {
                    return;
                }

                _selectedDocument = value;
                OnPropertyChanged(nameof(SelectedDocument));
                // All four Manual* values are read from the current item, so a new item makes all
                // of them stale.
                RaiseManualDocumentPropertiesChanged();
            }
        }

        public string ManualDocumentCode
        {
            get
            {
                // Returns null when there is no current document, which leaves the bound editor
                // empty.
                return SelectedDocument?.DocumentCode;
            }
            set
            {
                if (SelectedDocument == null)
                {
                    return;
                }

                // For example, "  ab12 " becomes "AB12", and a null value becomes an empty string.
                var normalizedValue = (value ?? string.Empty).Trim().ToUpperInvariant();

                // A stored null is compared as empty, so clearing an already-null code writes
                // nothing and raises nothing.
                if (string.Equals(SelectedDocument.DocumentCode ?? string.Empty, normalizedValue, StringComparison.Ordinal))
                {
                    return;
                }

                SelectedDocument.DocumentCode = normalizedValue;
                OnPropertyChanged(nameof(ManualDocumentCode));
            }
        }

        public string ManualDocumentName
        {
            get
            {
                return SelectedDocument?.DocumentName;
            }
            set
            {
                if (SelectedDocument == null)
                {
                    return;
                }

                // Uses the same normalisation and no-change check as ManualDocumentCode.
                var normalizedValue = (value ?? string.Empty).Trim().ToUpperInvariant();

                if (string.Equals(SelectedDocument.DocumentName ?? string.Empty, normalizedValue, StringComparison.Ordinal))
                {
                    return;
                }

                SelectedDocument.DocumentName = normalizedValue;
                OnPropertyChanged(nameof(ManualDocumentName));
            }
        }

        public string ManualDocumentNumber
        {
            get
            {
                return SelectedDocument?.DocumentNum;
            }
            set
            {
                if (SelectedDocument == null)
                {
                    return;
                }

                // Uses the same normalisation and no-change check as ManualDocumentCode.
                var normalizedValue = (value ?? string.Empty).Trim().ToUpperInvariant();

                if (string.Equals(SelectedDocument.DocumentNum ?? string.Empty, normalizedValue, StringComparison.Ordinal))
                {
                    return;
                }

                SelectedDocument.DocumentNum = normalizedValue;
                OnPropertyChanged(nameof(ManualDocumentNumber));
            }
        }

        public DateTime? ManualDocumentDate
        {
            get
            {
                // DateTime.MinValue marks "no date" and is shown as null, so a date editor
                // displays an empty field instead of year 1.
                if (SelectedDocument == null || SelectedDocument.DocumentDate == DateTime.MinValue)
                {
                    return null;
                }

                return SelectedDocument.DocumentDate.Date;
            }
            set
            {
                if (SelectedDocument == null)
                {
                    return;
                }

                // Null is stored as the MinValue sentinel, and any time of day is cut to midnight
                // before the comparison.
                var normalizedValue = value.HasValue ? value.Value.Date : DateTime.MinValue;

                if (SelectedDocument.DocumentDate == normalizedValue)
                {
                    return;
                }

                SelectedDocument.DocumentDate = normalizedValue;
                OnPropertyChanged(nameof(ManualDocumentDate));
            }
        }

        /// <summary>
        /// Item_PropertyChanged ignores IsSelected, so checking items forwards no notifications. No
        /// item leaves the list here, so the current document only changes when it was null.
        /// </summary>
        public void SetAllSelection(bool isSelected)
        {
            foreach (var document in Documents)
            {
                document.IsSelected = isSelected;
            }

            EnsureSelectedDocumentIsValid();
        }

        /// <summary>
        /// A null item is ignored. A real one is appended, subscribed, checked and made current,
        /// which refreshes all Manual* properties.
        /// </summary>
        public void AddDocument(DTSDocumentSelectItem item)
        {
            if (item == null)
            {
                return;
            }

            Documents.Add(item);
            Subscribe(item);
            item.IsSelected = true;
            SelectedDocument = item;
        }

        /// <summary>
        /// A non-null item always becomes current. A null item keeps the current document if it is
        /// still listed, or falls back to the default.
        /// </summary>
        public void RebindFromFocusedRow(DTSDocumentSelectItem focusedItem)
        {
            if (focusedItem != null)
            {
                SelectedDocument = focusedItem;
                return;
            }

            EnsureSelectedDocumentIsValid();
        }

        public void RemoveDocument(DTSDocumentSelectItem item)
        {
            if (item == null)
            {
                return;
            }

            // The handler is detached before removal. If the removed item was current, the
            // fallback picks the first checked or first remaining item, or null once the list is
            // empty.
            Unsubscribe(item);
            Documents.Remove(item);
            EnsureSelectedDocumentIsValid();
        }

        public void RemoveEmptyDocuments()
        {
            // ToList takes a snapshot, because removing from the BindingList while enumerating it
            // would throw InvalidOperationException.
            var emptyDocuments = Documents.Where(d => d == null || d.IsEmpty()).ToList();

            foreach (var emptyDocument in emptyDocuments)
            {
                Unsubscribe(emptyDocument);
                Documents.Remove(emptyDocument);
            }

            EnsureSelectedDocumentIsValid();
        }

        /// <summary>
        /// Copies a G44_Data record into the current document. It does nothing if either is null.
        /// These values skip the trim and upper-case step of the setters.
        /// </summary>
        public void SetManualDocument(G44_Data data)
        {
            if (data == null || SelectedDocument == null)
            {
                return;
            }

            SelectedDocument.DocumentCode = data.DocumentCode;
            SelectedDocument.DocumentName = data.DocumentName;
            SelectedDocument.DocumentNum = data.DocumentNum;
            // The MinValue sentinel is kept as is, and any other date loses its time part.
            SelectedDocument.DocumentDate = data.DocumentDate == DateTime.MinValue
                ? DateTime.MinValue
                : data.DocumentDate.Date;

            // The fields were written directly rather than through the Manual* setters, so the
            // notifications are raised here.
            RaiseManualDocumentPropertiesChanged();
        }

        /// <summary>
        /// Throws InvalidCastException if Source is not a Sector.Core.SaveObject. Afterwards all
        /// four properties are re-announced so editors re-read the item, whatever Assign changed.
        /// </summary>
        public void ApplyDocumentCodeRecord(BrokerDataClasses.Spr.sprDocumentCodeRec rec)
        {
            if (rec == null || SelectedDocument?.Source == null)
            {
                return;
            }

            ((Sector.Core.SaveObject)SelectedDocument.Source).Assign(rec);
            RaiseManualDocumentPropertiesChanged();
        }

        /// <summary>
        /// After this reset ManualDocumentDate reads null, because the date is set back to the
        /// sentinel.
        /// </summary>
        public void ClearManualDocumentInput()
        {
            if (SelectedDocument == null)
            {
                return;
            }

            SelectedDocument.DocumentCode = string.Empty;
            SelectedDocument.DocumentName = string.Empty;
            SelectedDocument.DocumentNum = string.Empty;
            SelectedDocument.DocumentDate = DateTime.MinValue;
            RaiseManualDocumentPropertiesChanged();
        }

        private void Subscribe(DTSDocumentSelectItem item)
        {
            if (item == null)
            {
                return;
            }

            // An empty property name subscribes to every property change, and the weak manager
            // lets an item outlive the view model without keeping it alive.
            PropertyChangedEventManager.AddHandler(item, Item_PropertyChanged, string.Empty);
        }

        private void Unsubscribe(DTSDocumentSelectItem item)
        {
            if (item == null)
            {
                return;
            }

            PropertyChangedEventManager.RemoveHandler(item, Item_PropertyChanged, string.Empty);
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as DTSDocumentSelectItem;

            if (item == null)
            {
                return;
            }

            // Check-box toggles never refresh the Manual* editors.
            if (e.PropertyName == nameof(DTSDocumentSelectItem.IsSelected))
            {
                return;
            }

            // Only edits to the current item's four mirrored fields are forwarded, and edits on
            // other items are ignored.
            if (ReferenceEquals(SelectedDocument, item) && IsSelectedDocumentField(e.PropertyName))
            {
                RaiseManualDocumentPropertiesChanged();
            }
        }

        private DTSDocumentSelectItem GetDefaultDocument()
        {
            // Returns the first checked item, else the first item, else null for an empty list.
            return Documents.FirstOrDefault(d => d.IsSelected) ?? Documents.FirstOrDefault();
        }

        private void EnsureSelectedDocumentIsValid()
        {
            if (SelectedDocument != null && Documents.Contains(SelectedDocument))
            {
                return;
            }

            SelectedDocument = GetDefaultDocument();
        }

        private void RaiseManualDocumentPropertiesChanged()
        {
            OnPropertyChanged(nameof(ManualDocumentCode));
            OnPropertyChanged(nameof(ManualDocumentName));
            OnPropertyChanged(nameof(ManualDocumentNumber));
            OnPropertyChanged(nameof(ManualDocumentDate));
        }

        /// <summary>
        /// Lists the item properties that back the four Manual* properties.
        /// </summary>
        private static bool IsSelectedDocumentField(string propertyName)
        {
            return propertyName == nameof(DTSDocumentSelectItem.DocumentCode)
                || propertyName == nameof(DTSDocumentSelectItem.DocumentName)
                || propertyName == nameof(DTSDocumentSelectItem.DocumentNum)
                || propertyName == nameof(DTSDocumentSelectItem.DocumentDate);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every caller in this class passes the name explicitly, so CallerMemberName only supplies
        /// a default.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
