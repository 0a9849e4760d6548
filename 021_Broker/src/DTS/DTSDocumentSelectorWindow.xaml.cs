/*
 * Lets the user choose which documents belong in a target G44 graph and updates that graph's rows
 * as each tick or edit happens. The constructor gathers candidate documents from the target graph
 * and then from either the given source list or the goods items' g44 lists. It merges duplicates
 * by code, number and day, and pre-ticks those already in the target. Weak PropertyChanged
 * handlers on each item drive the sync methods, which add, copy into or remove rows of
 * _targetGraph.List and record them in _selectedTargetRows. Closing removes blank documents and
 * rows, raises SelectionApplied, then closes the layer or window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.DTS;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.Dialogs;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Grid;
using Sector.Core;

namespace Broker.DTS
{
    using GTD = BrokerDataClasses.GTD;

    public partial class DTSDocumentSelectorWindow : UserControl
    {
        private readonly G44 _targetGraph;
        private readonly DTSDocumentSelectorViewModel _viewModel;
        private readonly bool _allowManualDocumentCreation;
        /// <summary>
        /// Links each ticked item to the row it was synced to in _targetGraph.List, so later edits
        /// update that same row and unticking removes exactly it.
        /// </summary>
        private readonly Dictionary<DTSDocumentSelectItem, G44_Data> _selectedTargetRows = new Dictionary<DTSDocumentSelectItem, G44_Data>();

        /// <summary>
        /// Raised from FinalizeAndClose after the blank-document and blank-row cleanup, just before
        /// the layer or window closes.
        /// </summary>
        public event Action SelectionApplied;

        /// <summary>
        /// When sourceDocuments is null, candidates come from every goods item's g44 list in gtd.
        /// allowManualDocumentCreation also turns on the blank-code cleanup of the target graph.
        /// </summary>
        public DTSDocumentSelectorWindow(GTD gtd, G44 targetGraph, string graphTitle, bool allowManualDocumentCreation = false, IEnumerable<G44_Data> sourceDocuments = null, bool selectExistingByDefault = true)
        {
            InitializeComponent();

            _targetGraph = targetGraph;
            _allowManualDocumentCreation = allowManualDocumentCreation;
            TitleText.Text = graphTitle;
            panel.Visibility = _allowManualDocumentCreation ? Visibility.Visible : Visibility.Collapsed;
            // Runs before aggregation, so target rows with a blank code are dropped from the graph
            // itself. The mapping is still empty here, so only the graph rows change.
            RemoveInvalidTargetRows();
            var documents = BuildAggregatedList(gtd, targetGraph, sourceDocuments, selectExistingByDefault);
            _viewModel = new DTSDocumentSelectorViewModel(documents);
            DataContext = _viewModel;
            // Must follow the view model creation, because it walks _viewModel.Documents to hook
            // handlers and sync the pre-ticked items.
            InitializeImmediateSync();
        }

        private void DTSDocumentSelectorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            RebindFromFocusedRow();
        }

        private void tableView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RebindFromFocusedRow();
        }

        /// <summary>
        /// Falls back to the first ticked document, or else the first document, when the grid has
        /// no focused row. With an empty list the view model is rebound with null.
        /// </summary>
        private void RebindFromFocusedRow()
        {
            var focusedRow = tableView?.FocusedRow as DTSDocumentSelectItem;
            if (focusedRow == null)
            {
                focusedRow = _viewModel.Documents.FirstOrDefault(d => d.IsSelected) ?? _viewModel.Documents.FirstOrDefault();
                if (focusedRow != null && tableView != null)
                {
                    tableView.FocusedRow = focusedRow;
                }
            }
            _viewModel.RebindFromFocusedRow(focusedRow);
        }

        /// <summary>
        /// Target rows are added first, so when a source document matches one, the target's own row
        /// object becomes the item's Source. The sync later sees the same reference and skips
        /// copying. The result is sorted by code, then number, then date.
        /// </summary>
        private static BindingList<DTSDocumentSelectItem> BuildAggregatedList(GTD gtd, G44 targetGraph, IEnumerable<G44_Data> sourceDocuments, bool selectExistingByDefault)
        {
            var unique = new Dictionary<string, G44_Data>();

            if (targetGraph?.List != null)
            {
                foreach (var row in targetGraph.List)
                {
                    AddDocumentToUnique(unique, row);
                }
            }

            if (sourceDocuments != null)
            {
                foreach (var doc in sourceDocuments)
                {
                    AddDocumentToUnique(unique, doc);
                }
            }
            else if (gtd?.Goodys != null)
            {
                foreach (var goody in gtd.Goodys)
                {
                    if (goody?.g44?.List == null)
                    {
                        continue;
                    }

                    foreach (var doc in goody.g44.List)
                    {
                        AddDocumentToUnique(unique, doc);
                    }
                }
            }

            var docs = unique.Values
                .OrderBy(d => d.DocumentCode)
                .ThenBy(d => d.DocumentNum)
                .ThenBy(d => d.DocumentDate)
                .ToList();

            var result = new BindingList<DTSDocumentSelectItem>();
            foreach (var doc in docs)
            {
                // A document is pre-ticked only when selectExistingByDefault is true and the
                // target graph already holds a row that IsSameDocument matches. For example,
                // "ab"/"12" matches an existing "AB"/"12" at another time on the same day.
                var isSelected = selectExistingByDefault && targetGraph?.List != null && targetGraph.List.Any(existing => IsSameDocument(existing, doc));
                result.Add(new DTSDocumentSelectItem(doc, isSelected));
            }

            return result;
        }

        /// <summary>
        /// Returns the Source objects of all listed items, leaving out null sources and those
        /// IsEmpty reports as empty. Unticked documents are included.
        /// </summary>
        public IList<G44_Data> GetDisplayedDocumentsSnapshot()
        {
            return _viewModel.Documents
                .Select(d => d.Source)
                .Where(d => d != null && !d.IsEmpty())
                .ToList();
        }

        /// <summary>
        /// The first document seen for a key wins, and later duplicates are ignored. Documents with
        /// a blank code never enter the list.
        /// </summary>
        private static void AddDocumentToUnique(IDictionary<string, G44_Data> unique, G44_Data doc)
        {
            if (doc == null || string.IsNullOrWhiteSpace(doc.DocumentCode))
            {
                return;
            }

            var key = GetDocumentKey(doc.DocumentCode, doc.DocumentNum, doc.DocumentDate);
            if (!unique.ContainsKey(key))
            {
                unique[key] = doc;
            }
        }

        /// <summary>
        /// For pre-ticked items this maps each one to its matching target row. When Source is that
        /// row itself, nothing is copied.
        /// </summary>
        private void InitializeImmediateSync()
        {
            foreach (var item in _viewModel.Documents)
            {
                AttachDocumentItem(item);
                if (item.IsSelected)
                {
                    SyncTargetRowFromSelection(item);
                }
            }
        }

        private void AttachDocumentItem(DTSDocumentSelectItem item)
        {
            if (item == null)
            {
                return;
            }

            // The empty property name subscribes to every property change. The weak manager keeps
            // the items from holding this control alive.
            PropertyChangedEventManager.AddHandler(item, DocumentItem_PropertyChanged, string.Empty);
        }

        private void DetachDocumentItem(DTSDocumentSelectItem item)
        {
            if (item == null)
            {
                return;
            }

            PropertyChangedEventManager.RemoveHandler(item, DocumentItem_PropertyChanged, string.Empty);
        }

        /// <summary>
        /// A change to IsSelected adds or removes the target row. Field edits on unticked items are
        /// ignored. On ticked items, clearing the code removes the row, and any other field edit
        /// re-copies Source into it.
        /// </summary>
        private void DocumentItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as DTSDocumentSelectItem;

            if (item == null)
            {
                return;
            }

            if (e.PropertyName == nameof(DTSDocumentSelectItem.IsSelected))
            {
                SyncTargetRowFromSelection(item);
                return;
            }

            if (!item.IsSelected)
            {
                return;
            }

            if (e.PropertyName == nameof(DTSDocumentSelectItem.DocumentCode) ||
                e.PropertyName == nameof(DTSDocumentSelectItem.DocumentName) ||
                e.PropertyName == nameof(DTSDocumentSelectItem.DocumentNum) ||
                e.PropertyName == nameof(DTSDocumentSelectItem.DocumentDate))
            {
                if (!HasDocumentCode(item))
                {
                    RemoveTargetRowForItem(item);
                    return;
                }

                var targetRow = EnsureTargetRowForItem(item);
                SyncTargetRowFromItem(item, targetRow);
            }
        }

        private void SyncTargetRowFromSelection(DTSDocumentSelectItem item)
        {
            if (item == null)
            {
                return;
            }

            // An item that is ticked but has no code gets no target row. Any row it already had is
            // removed, so the graph never holds a coded-less row from this path.
            if (!item.IsSelected || !HasDocumentCode(item))
            {
                RemoveTargetRowForItem(item);
                return;
            }

            var targetRow = EnsureTargetRowForItem(item);
            SyncTargetRowFromItem(item, targetRow);
        }

        /// <summary>
        /// Reuses the mapped row only while it is still in the target list. Otherwise it adopts the
        /// first row matching item.Source by code, number and day. Only when neither exists does it
        /// create a new row, owned by the graph's BrokerSaveObject main object or else the graph,
        /// and append it.
        /// </summary>
        private G44_Data EnsureTargetRowForItem(DTSDocumentSelectItem item)
        {
            if (item == null)
            {
                return null;
            }

            if (_selectedTargetRows.TryGetValue(item, out var existingMapped)
                && existingMapped != null
                && _targetGraph.List.Contains(existingMapped))
            {
                return existingMapped;
            }

            var existingSameDoc = _targetGraph.List.FirstOrDefault(g => IsSameDocument(g, item.Source));
            if (existingSameDoc != null)
            {
                _selectedTargetRows[item] = existingSameDoc;
                SyncTargetRowFromItem(item, existingSameDoc);
                return existingSameDoc;
            }

            var root = (SaveObject)(_targetGraph.MainObject as BrokerSaveObject) ?? _targetGraph;
            var row = new G44_Data(root);
            row.Assign(item.Source);
            _targetGraph.List.Add(row);
            _selectedTargetRows[item] = row;
            return row;
        }

        /// <summary>
        /// A mapped item removes only its own row and never falls through to the match search, even
        /// when that row has already left the list. Unmapped items remove the first row that
        /// matches Source.
        /// </summary>
        private void RemoveTargetRowForItem(DTSDocumentSelectItem item)
        {
            if (item == null)
            {
                return;
            }

            if (_selectedTargetRows.TryGetValue(item, out var mappedRow))
            {
                _selectedTargetRows.Remove(item);
                if (mappedRow != null && _targetGraph.List.Contains(mappedRow))
                {
                    _targetGraph.List.Remove(mappedRow);
                }

                return;
            }

            var fallback = _targetGraph.List.FirstOrDefault(g => IsSameDocument(g, item.Source));
            if (fallback != null)
            {
                _targetGraph.List.Remove(fallback);
            }
        }

        /// <summary>
        /// Copies Source into the row with Assign. It does nothing when the two are the same
        /// object, since the row already holds the data.
        /// </summary>
        private static void SyncTargetRowFromItem(DTSDocumentSelectItem item, G44_Data targetRow)
        {
            if (item?.Source == null || targetRow == null)
            {
                return;
            }

            if (ReferenceEquals(item.Source, targetRow))
            {
                return;
            }

            targetRow.Assign(item.Source);
        }

        private static string GetDocumentKey(string code, string number, DateTime date)
        {
            // The key ignores letter case in the code and number and keeps the date only to the
            // day, matching how IsSameDocument compares documents.
            return string.Format("{0}|{1}|{2:yyyyMMdd}", (code ?? string.Empty).ToUpperInvariant(), (number ?? string.Empty).ToUpperInvariant(), date.Date);
        }

        /// <summary>
        /// Null strings count as empty, and code and number compare without regard to case. Dates
        /// compare only by day, so two times on the same day are equal.
        /// </summary>
        private static bool IsSameDocument(G44_Data left, G44_Data right)
        {
            if (left == null || right == null)
            {
                return false;
            }

            return string.Equals(left.DocumentCode ?? string.Empty, right.DocumentCode ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(left.DocumentNum ?? string.Empty, right.DocumentNum ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && left.DocumentDate.Date == right.DocumentDate.Date;
        }

        private static bool HasDocumentCode(DTSDocumentSelectItem item)
        {
            return item != null && !string.IsNullOrWhiteSpace(item.DocumentCode);
        }

        private void bSelectAll_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SetAllSelection(true);
        }

        private void bDeselectAll_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SetAllSelection(false);
        }

        /// <summary>
        /// The new item starts ticked, but the sync adds a target row only once it has a non-blank
        /// code. Focusing the row and rebinding the view model make the manual fields edit this new
        /// document.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            if (!_allowManualDocumentCreation)
            {
                return;
            }

            var root = (SaveObject)(_targetGraph.MainObject as BrokerSaveObject) ?? _targetGraph;
            var doc = new G44_Data(root);
            doc.Init();
            var newItem = new DTSDocumentSelectItem(doc, true);
            _viewModel.AddDocument(newItem);
            AttachDocumentItem(newItem);
            SyncTargetRowFromSelection(newItem);
            if (tableView != null)
            {
                tableView.FocusedRow = newItem;
            }
            _viewModel.RebindFromFocusedRow(newItem);
            ePresentedDocumentModeCode.Focus();
        }

        /// <summary>
        /// Return on the code editor first tries a direct dictionary lookup of the trimmed,
        /// upper-cased text. Only if that fails does it run the dictionary dialog, clearing the
        /// code on cancel. Focus then moves to the next control for any sender.
        /// </summary>
        private void KeyUp(object sender, KeyEventArgs e)
        {
            if (!_allowManualDocumentCreation)
            {
                return;
            }

            if (e.Key == Key.Return)
            {
                if (sender == ePresentedDocumentModeCode)
                {
                    RebindFromFocusedRow();
                    var presentedDocumentModeCodeTextEdit = sender as DevExpress.Xpf.Editors.TextEdit;
                    var typedCode = (presentedDocumentModeCodeTextEdit?.Text ?? string.Empty).Trim().ToUpperInvariant();
                    if (!TryApplyDocumentCodeByCode(typedCode))
                    {
                        OpenDocumentCodeAndApply(true);
                    }
                }
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                if (sender == ePresentedDocumentModeCode)
                {
                    RebindFromFocusedRow();
                    OpenDocumentCodeAndApply(false);
                    e.Handled = true;
                }
            }
        }

        private void linkDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            RebindFromFocusedRow();
            OpenDocumentCodeAndApply(false);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!_allowManualDocumentCreation)
            {
                return;
            }

            // Acts on the grid's focused row, not on the ticked rows, and asks for confirmation
            // before removing.
            var dialogService = Bootstrap.Container.Resolve<IDialogService>();
            var doc = gridDocuments.GetFocusedRow() as DTSDocumentSelectItem;
            if (doc == null)
            {
                dialogService.ShowMessage("Сначала выберите документ", "Внимание", DialogButtons.Ok, DialogIcon.Warning);
                return;
            }

            var result = dialogService.ShowMessage("Удалить выбранный документ?", "Подтверждение", DialogButtons.OkCancel, DialogIcon.Warning);
            if (result == DialogResult.Ok)
            {
                RemoveDocumentWithSync(doc);
            }
        }

        /// <summary>
        /// All three buttons run the same steps. Ticks and edits were already written to the target
        /// graph as they happened, and none of these handlers undo them.
        /// </summary>
        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            FinalizeAndClose();
            CloseLayer();
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            FinalizeAndClose();
            CloseLayer();
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            FinalizeAndClose();
            CloseLayer();
        }

        /// <summary>
        /// Removing items first also removes their mapped rows. The following sweep then catches
        /// any blank-code rows left in the graph.
        /// </summary>
        private void FinalizeAndClose()
        {
            RemoveEmptyDocumentsWithSync();
            RemoveInvalidTargetRows();
            SelectionApplied?.Invoke();
        }

        /// <summary>
        /// The element to focus first: the grid when manual entry is off, otherwise the code
        /// editor.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                if (!_allowManualDocumentCreation)
                {
                    return gridDocuments;
                }

                return ePresentedDocumentModeCode;
            }
        }

        /// <summary>
        /// The row is removed while the mapping still exists, so the mapped branch is taken. The
        /// handler is detached before the view model drops the item.
        /// </summary>
        private void RemoveDocumentWithSync(DTSDocumentSelectItem item)
        {
            if (item == null)
            {
                return;
            }

            RemoveTargetRowForItem(item);
            DetachDocumentItem(item);
            _viewModel.RemoveDocument(item);
        }

        private void RemoveEmptyDocumentsWithSync()
        {
            // In manual mode, a document with no code counts as empty even if IsEmpty says
            // otherwise.
            var emptyDocuments = _viewModel.Documents
                .Where(d => d == null || d.IsEmpty() || (_allowManualDocumentCreation && string.IsNullOrWhiteSpace(d.DocumentCode)))
                .ToList();

            foreach (var item in emptyDocuments)
            {
                RemoveDocumentWithSync(item);
            }
        }

        private void RemoveInvalidTargetRows()
        {
            if (!_allowManualDocumentCreation || _targetGraph?.List == null)
            {
                return;
            }

            var invalidRows = _targetGraph.List
                .Where(row => row == null || string.IsNullOrWhiteSpace(row.DocumentCode))
                .ToList();

            foreach (var row in invalidRows)
            {
                _targetGraph.List.Remove(row);
            }

            if (invalidRows.Count == 0)
            {
                return;
            }

            // Drops mapping entries that point at removed rows, so a later untick does not stop at
            // a stale mapping and skip the match-based removal.
            var keysToRemove = _selectedTargetRows
                .Where(kvp => invalidRows.Contains(kvp.Value))
                .Select(kvp => kvp.Key)
                .ToList();

            foreach (var key in keysToRemove)
            {
                _selectedTargetRows.Remove(key);
            }
        }

        private void CloseLayer()
        {
            // Inside a layered host, the Tag holds the LayerManager, and the layer is stepped back
            // by this control's Canvas Z-index. Otherwise the hosting window is closed.
            var layerManager = this.Tag as LayerManager;
            if (layerManager != null)
            {
                layerManager.BackLayer(Canvas.GetZIndex(this));
            }
            else
            {
                var window = Window.GetWindow(this);
                window?.Close();
            }
        }

        private void ePrDocumentDate_Loaded(object sender, RoutedEventArgs e)
        {
            var dateEdit = sender as DevExpress.Xpf.Editors.DateEdit;
            if (dateEdit != null)
            {
                // Makes the editor treat DateTime.MinValue as its empty value, the same value
                // CreateManualDocumentBuffer uses for "no date".
                dateEdit.NullValue = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns false when the dictionary is unavailable, the code is empty or no record
        /// matches, so the caller can fall back to the dictionary dialog.
        /// </summary>
        private bool TryApplyDocumentCodeByCode(string code)
        {
            if (!TryGetDocumentCodeDictionary(out var dictionary))
            {
                return false;
            }

            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            var area = dictionary.GetDocumentCodeByCode(code);
            if (area == null)
            {
                return false;
            }

            _viewModel.ApplyDocumentCodeRecord(area);
            return true;
        }

        /// <summary>
        /// Builds a buffer from the manual fields, passes it to the dictionary's Exec, and applies
        /// it to the view model only when Exec returns true.
        /// </summary>
        private bool OpenDocumentCodeAndApply(bool clearCodeOnCancel)
        {
            if (!TryGetDocumentCodeDictionary(out var dictionary))
            {
                return false;
            }

            var data = CreateManualDocumentBuffer();
            var result = dictionary.Exec(data, null);
            if (result)
            {
                ApplyManualDocumentBuffer(data);
            }
            else if (clearCodeOnCancel)
            {
                ClearManualDocumentCode();
            }

            return result;
        }

        private bool TryGetDocumentCodeDictionary(out sprDocumentCode dictionary)
        {
            dictionary = null;
            // The dictionary is requested for the target graph's document date, so the code list
            // follows that date.
            var targetDate = GTDService.GetDocumentDate(_targetGraph);
            dictionary = AppData.Dictionarys.GetDictionary(33, targetDate) as sprDocumentCode;
            return dictionary != null;
        }

        private G44_Data CreateManualDocumentBuffer()
        {
            var root = (SaveObject)(_targetGraph.MainObject as BrokerSaveObject) ?? _targetGraph;
            var data = new G44_Data(root);
            data.Init();
            // Each text field is trimmed and upper-cased, so " ab12 " becomes "AB12". A null or
            // MinValue date becomes MinValue, and any other date keeps only its day.
            data.DocumentCode = (_viewModel.ManualDocumentCode ?? string.Empty).Trim().ToUpperInvariant();
            data.DocumentName = (_viewModel.ManualDocumentName ?? string.Empty).Trim().ToUpperInvariant();
            data.DocumentNum = (_viewModel.ManualDocumentNumber ?? string.Empty).Trim().ToUpperInvariant();
            data.DocumentDate = _viewModel.ManualDocumentDate.HasValue && _viewModel.ManualDocumentDate.Value != DateTime.MinValue
                ? _viewModel.ManualDocumentDate.Value.Date
                : DateTime.MinValue;
            return data;
        }

        private void ApplyManualDocumentBuffer(G44_Data data)
        {
            _viewModel.SetManualDocument(data);
        }

        private void ClearManualDocumentCode()
        {
            _viewModel.ManualDocumentCode = null;
        }
    }
}
