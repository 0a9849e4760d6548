/*
 * Edits the list of G44_Data rows held by a G44 object in a DevExpress grid, with the G44 supplied
 * through the DataSource dependency property. Assigning DataSource clears organization fields on
 * every row and enables or disables buttons by owner type. It also makes sure at least one row
 * exists and stores a signature of the rows' document codes. Button and menu handlers add, delete,
 * reorder, import, paste, or copy and remove selected rows across other goods of the same
 * declaration. Those bulk edits are bracketed with BeginLoad/EndLoad or IsLoaded toggles and may
 * end in TryCalcNDSRates. Changing the presented document code restyles the controls collected in
 * fControls from the DesignForms table, and unloading recalculates NDS rates only when the stored
 * code signature has changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using BrokerDataClasses;
using Sector.Core;
using System.Linq;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.Generic;
using BaseDict;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using Broker.GTD;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;


namespace Broker.GTD.R2.G44Components
{
    using GTD = BrokerDataClasses.GTD;

    /// <summary>
    /// Interaction logic for eG44_R2.xaml
    /// </summary>
    public partial class eG44_R2 : UserControl
    {
        /// <summary>
        /// Style that SetStyleControl puts on highlighted controls. It is looked up once in the
        /// constructor, so the GTDTextEditGray resource must be reachable from this control by
        /// then, or FindResource throws.
        /// </summary>
        Style styleGTDTextEditGray;

        /// <summary>
        /// Every TextEdit, DateEdit, ComboBoxEdit and DateEditor found under gridRoot, gathered
        /// once at construction. LoadConfig clears their styles and SetStyleControl searches them
        /// by name, so controls created later are not covered by either.
        /// </summary>
        readonly List<object> fControls;
        
        /// <summary>
        /// Has no default value. The change callback does all the loading work whenever a new G44
        /// is assigned.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Registers DataSource with a callback that forwards to the static DataSourceChanged. That
        /// method receives the control instance as sender.
        /// </summary>
        static eG44_R2()
        {
            var dataSourceChanged = new PropertyMetadata((sender, e) => DataSourceChanged(sender, e));
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G44), typeof(eG44_R2), dataSourceChanged);
        }

        /// <summary>
        /// Builds the UI, then fills lookups and collects the styleable controls. This has to
        /// follow InitializeComponent, because the named elements and gridRoot only exist after it.
        /// </summary>
        public eG44_R2()
        {
            InitializeComponent();
            // One DateEditSettings instance is shared by five columns, so changing it later
            // changes all five. DateTime.MinValue stands for an empty date, which matches the
            // MinValue checks used by the import cleanup.
            var setting = new DateEditSettings();
            setting.NullValue = DateTime.MinValue;
            cDocumentDate.EditSettings = setting;
            cDocumentStartDate.EditSettings = setting;
            cDocumentEndDate.EditSettings = setting;
            cPresentingLackingDate.EditSettings = setting;
            cProcessingPeriod.EditSettings = setting;

            // Unlike the link handlers, this list is taken once without a document date, so it
            // does not follow later changes of the declaration date.
            eTemporaryImportCode.ItemsSource = AppData.Dictionarys.GetDictionary(34).List;

            ComboBoxEdit_PreviousDocNumPriznac.ItemsSource = PriznacModelDictionary.GetAllSprPriznac();


            // Only controls present in the tree at this point are captured. LoadConfig and
            // SetStyleControl depend on this list.
            fControls = DesignEditorWindow.GetControlsByType(gridRoot, new Type[] { typeof(TextEdit), typeof(DateEdit), typeof(ComboBoxEdit), typeof(CommonControl.DateEditor) });  //список всех контролов с типом TextEdit, ComboBoxEdit, DateEdit
            styleGTDTextEditGray = (Style)FindResource("GTDTextEditGray");


        }

        /// <summary>
        /// Element that receives keyboard focus after bAdd_Click adds a row. It is also the field
        /// whose Enter and F2 keys drive the document-code lookup.
        /// </summary>
        public UIElement DefaultElement
        {
            get { return ePresentedDocumentModeCode; }
        }

        /// <summary>
        /// Enter moves focus to the next control and marks the key handled. On the document-code
        /// field it first resolves the typed code, and on the last date field of an empty row it
        /// closes the layer. F2 opens the lookup that matches the field that has focus.
        /// </summary>
        private void KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (sender == ePresentedDocumentModeCode)
                {
                    // Starts false, so the lookup block below always runs. It turns true only when
                    // the dictionary is an sprDocumentCode and no record matches the typed text,
                    // which then opens the picker instead of assigning a value.
                    bool formControl = false;
                    // The dictionary version is chosen by the declaration's document date, so
                    // codes are checked against the set valid on that date.
                    DateTime date = GTDService.GetDocumentDate(DataSource);
                    BaseDictionary dictionary = AppData.Dictionarys.GetDictionary(33, date);
                    sprDocumentCodeRec value = null;
                    if (!formControl)
                    {
                        sprDocumentCode dict = dictionary as sprDocumentCode;
                        if (dict != null)
                        {
                            value = dict.GetDocumentCodeByCode(((TextEdit)sender).Text);
                            if (dict != null)
                            {
                                formControl = value == null;
                            }
                        }
                    }
                    // Example: typing a code with no match opens the picker. A matching code is
                    // copied onto the focused row through Assign without any dialog.
                    if (formControl)
                    {
                        OpenDocumentCode();
                    }
                    else
                    {
                        // value stays null when the dictionary is not an sprDocumentCode, and in
                        // that case Enter only moves focus. The null-conditional call skips the
                        // assignment when no row has focus.
                        if (value != null)
                        {
                            ((SaveObject)((DataViewBase)view).FocusedRow)?.Assign(value);
                        }
                    }
                }
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                // Set after focus has moved, so the Enter key goes no further once this handler
                // has acted on it.
                e.Handled = true;
                // Pressing Enter on the last field of a row whose RowData reports IsLogicalEmpty
                // closes the editor layer through button1_Click.
                if (sender == ePresentingLackingDate)
                {
                    var data = RowData;
                    if (data != null && data.IsLogicalEmpty)
                    {
                        button1_Click(null, null);
                    }
                }
            }
            else if (e.Key == Key.F2)
            {
                // Each lookup field maps to its link handler. F2 on any other field does nothing.
                if (sender == ePresentedDocumentModeCode)
                    OpenDocumentCode();
                else if (sender == eCustomsCode)
                    linkCustomsCode_Click(sender, null);
                else if (sender == eCustomsPaymentModeCodeType)
                    linkCustomsPaymentModeCodeType_Click(sender, null);
                else if (sender == eCountryCode)
                    linkCountryCode_Click(sender, null);
                else if (sender == eSpecialSimplifiedCode)
                    linkSpecialSimplifiedCode_Click(sender, null);
            }
        }
        /// <summary>
        /// Данные компонента
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value is rejected here, and any value that is not a G44 is rejected in the
            // else branch. Both cases throw, so callers must assign a non-null G44.
            if(e.NewValue == null)
                throw new Exception("eG44_R2.DataSource не может быть null.");

            // sender is the control that owns the property. Instance members are reached through
            // it because the callback is static.
            eG44_R2 control = (eG44_R2)sender as eG44_R2;
            //проверка данных G44
            if(e.NewValue is G44)
            {
                var g44 = (G44)e.NewValue;
                // Goods of type KDTGoody or KDTKTSGoody get sorting and row moving disabled and
                // dimmed to half opacity. The else branch restores them, because the same control
                // can later receive a G44 owned by another type.
                if(((SaveObject)g44).MainObject is KDTGoody || ((SaveObject)g44).MainObject is KDTKTSGoody)
                {
                    control.button2.IsEnabled = false;
                    control.bUp.IsEnabled = false;
                    control.bUp.Opacity = 0.5;
                    control.bDown.IsEnabled = false;
                    control.bDown.Opacity = 0.5;
                }
                else
                {
                    control.button2.IsEnabled = true;
                    control.bUp.IsEnabled = true;
                    control.bUp.Opacity = 1;
                    control.bDown.IsEnabled = true;
                    control.bDown.Opacity = 1;
                }

                ((SaveObject)g44).IsLoaded = false;
                // Each row is switched to IsLoaded false while its organization fields are
                // cleared, and finally sets it back even if clearing throws. The G44 itself is
                // bracketed the same way, and ReCalcStringValue runs only after both are loaded
                // again.
                foreach(var item in g44.List)
                {
                    try
                    {
                        ((SaveObject)item).IsLoaded = false;

                        // Name, short name, place, address, identity card, IIN, BIN, ITN and
                        // language are blanked on every row each time a data source is assigned.
                        // Any values stored in them are dropped when the editor opens.
                        item.OrganizationName = "";
                        item.ShortName = "";
                        item.PlaceProcessing.Clear();
                        item.AddressOrganization.Clear();
                        item.IdentityCardOrganization.Clear();
                        item.IIN = "";
                        item.BIN = "";
                        item.ITN = "";
                        item.OrganizationLanguage = "";

                    }
                    finally
                    {
                        ((SaveObject)item).IsLoaded = true;
                    }
                    
                }
                 
                 ((SaveObject)g44).IsLoaded = true;
               

                ((SaveObject)g44).ReCalcStringValue();
                // The grid binds to the live list, so cell edits and the list operations in the
                // handlers below change the G44 directly.
                control.grid.ItemsSource = g44.List;
                // An empty list receives one initialized row owned by the same goods item. It is
                // added after binding and appears through the list's change notification.
                if(g44.List.Count == 0)
                {
                    var items = new G44_Data(((SaveObject)g44).MainObject);
                    items.Init();
                    g44.List.Add(items);
                }
                // The list holds at least one row here, so index Count - 1 is valid. Focus starts
                // on the last row.
                control.view.FocusedRow = g44.List[g44.List.Count - 1];
                // KTSGoody2 owners hide both copy-to-all items and the delete-from-all item.
                if(((SaveObject)g44).MainObject is KTSGoody2)
                {
                    control.itemCopyAll.Visibility = Visibility.Collapsed;
                    control.itemCopyAll_2.Visibility = Visibility.Collapsed;
                    control.delItemsAlll.Visibility = Visibility.Collapsed;
                }
                // gtdGoody is null for any owner other than GTDGoody. That disables all three menu
                // items below and skips the sync.
                var gtdGoody = ((SaveObject)g44).MainObject as GTDGoody;
                // Copy-to-list-goods and delete-from-list-goods are enabled only for a total goods
                // item. Delete-from-all is enabled only when the goods item is not a list item.
                control.itemCopyonetoall.IsEnabled = (gtdGoody != null && gtdGoody.IsTotalGoody);

                control.delItemsAlll.IsEnabled = (gtdGoody != null && gtdGoody.IsListGoodys == false);
                control.delItemsAllfromListGoodys.IsEnabled = (gtdGoody != null && gtdGoody.IsTotalGoody == true);
                if (gtdGoody != null)
                {
                    // SyncG44_beforeopenG44 runs only for GTDGoody owners. It runs after the list
                    // is guaranteed non-empty.
                    g44.SyncG44_beforeopenG44();

                }
                // Snapshot of the sorted document codes, taken after the sync.
                // UserControl_Unloaded compares against it through HasDocCodesChanged to decide
                // whether NDS rates must be requested again.
                control._docCodesSignature = GetDocCodesSignature(g44);

                // Follows the path from the goods item to its declaration and its Resolution, with
                // the G44 as source.
                var resolutionBinding = new Binding("MainObject.MainObject.Resolution")
                {
                    Source = g44,
                    Mode = BindingMode.OneWay
                };
                // Binds one way from the declaration to this control's
                // DeclarationScope.ResolutionProperty, so the control picks up later changes of
                // Resolution.
                BindingOperations.SetBinding(control, DeclarationScope.ResolutionProperty, resolutionBinding);
            }
            else
                throw new Exception("eG44_R2.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Путь к данным для компонента
        /// </summary>
        public G44 DataSource
        {
            // Casts the stored value. The change callback only accepts G44, so the cast matches
            // whatever was assigned.
            get { return (G44)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// Признак того, что идет процесс загрузки конфигурации
        /// </summary>
        public bool IsLoadingConfig = false;

        /// <summary>
        /// Focused grid row cast to G44_Data. It returns null when no row has focus, and the cast
        /// throws if the focused object is of another type.
        /// </summary>
        private G44_Data RowData
        {
            get { return (G44_Data)grid.GetFocusedRow(); }
        }

        /// <summary>
        /// Closes this control's layer, identified by its ZIndex, through the LayerManager kept in
        /// Tag. KeyUp calls it with null arguments, which is why neither argument is used. Tag must
        /// hold a LayerManager.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = String.Empty;
        }

        /// <summary>
        /// Creates and initializes a row for the same owner, appends it, focuses it in the grid,
        /// then moves keyboard focus to the document-code field.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            var item = new G44_Data(((SaveObject)DataSource).MainObject);
            item.Init();
            DataSource.List.Add(item);
            view.FocusedRow = item;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), DefaultElement);
        }

        /// <summary>
        /// Deletes the focused row after confirmation and moves focus to its predecessor. Example:
        /// deleting index 3 of five rows focuses the new index 2, and deleting index 0 focuses the
        /// new first row.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            G44_Data focuseitem = grid.GetFocusedRow() as G44_Data;
            if (focuseitem == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            var res = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                // The index is taken before removal, because after Remove the row is no longer in
                // the list.
                int idx = DataSource.List.IndexOf(focuseitem);
                DataSource.List.Remove(focuseitem);
                if (DataSource.List.Count > 0)
                {
                    view.FocusedRow = idx > 0 ? DataSource.List[idx - 1] : DataSource.List[0];
                }
                if (DataSource.List.Count == 0)
                {
                    // Keeps the list from ending empty. The replacement row is added for the same
                    // owner and focused.
                    DataSource.List.Add(new G44_Data(((SaveObject)DataSource).MainObject));
                    view.FocusedRow = DataSource.List[0];
                }
            }
        }

        /// <summary>
        /// Link next to the document-code field. It opens the same lookup as F2 or an unmatched
        /// Enter.
        /// </summary>
        private void linkDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            OpenDocumentCode();
        }

        /// <summary>
        /// Opens the document-code lookup for the declaration date. Exec receives the focused row
        /// as its target, and nothing happens when no row has focus.
        /// </summary>
        private void OpenDocumentCode()
        {
            if(view.FocusedRow != null && view.FocusedRow != null)
            {
                DateTime date = GTDService.GetDocumentDate(DataSource);
                AppData.Dictionarys.GetDictionary(33, date).Exec(view.FocusedRow);
            }
        }

        /// <summary>
        /// Like the other link handlers, it acts only when a row has focus and chooses the lookup
        /// version by the declaration's document date.
        /// </summary>
        private void linkCustomsCode_Click(object sender, RoutedEventArgs e)
        {
            if(view.FocusedRow != null)
            {
                DateTime date = GTDService.GetDocumentDate(DataSource);
                AppData.Dictionarys.GetDictionary(14, 570, date).Exec(view.FocusedRow);
            }
        }

        private void linkCustomsPaymentModeCodeType_Click(object sender, RoutedEventArgs e)
        {
            if(view.FocusedRow != null)
            {
                DateTime date = GTDService.GetDocumentDate(DataSource);
                AppData.Dictionarys.GetDictionary(35, date).Exec(view.FocusedRow);
            }
        }

        private void linkSpecialSimplifiedCode_Click(object sender, RoutedEventArgs e)
        {
            if(view.FocusedRow != null)
            {
                DateTime date = GTDService.GetDocumentDate(DataSource);
                AppData.Dictionarys.GetDictionary(36, date).Exec(view.FocusedRow);
            }
        }

        private void linkCountryCode_Click(object sender, RoutedEventArgs e)
        {
            if(view.FocusedRow != null)
            {
                DateTime date = GTDService.GetDocumentDate(DataSource);
                AppData.Dictionarys.GetDictionary(1, date).Exec(view.FocusedRow);
            }
        }

        /// <summary>
        /// Unlike the other lookups, this one ignores the document date.
        /// </summary>
        private void linkOrganizationLanguage_Click(object sender, RoutedEventArgs e)
        {
            if(view.FocusedRow != null)
            {
                AppData.Dictionarys.GetDictionary(26).Exec(view.FocusedRow);
            }
        }

        /// <summary>
        /// Gives each such DateEdit the same empty-date marker as the column settings, so
        /// DateTime.MinValue displays as empty.
        /// </summary>
        private void ePrDocumentDate_Loaded(object sender, RoutedEventArgs e)
        {
            ((DateEdit)sender).NullValue = DateTime.MinValue;
        }

        /// <summary>
        /// Fills the unbound NumRow column with the grid row handle plus one, so numbering follows
        /// the grid's row handles rather than the position in the list. Example: handle 0 is shown
        /// as 1.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if(e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        /// <summary>
        /// Requires a focused row only as a precondition. After confirmation it empties the whole
        /// list and leaves one blank row for the same owner, focused.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            G44_Data focuseitem = grid.GetFocusedRow() as G44_Data;
            if (focuseitem == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            var res = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                // Clearing and then adding keeps the invariant that the grid is never left without
                // a row.
                DataSource.List.Clear();
                DataSource.List.Add(new G44_Data(((SaveObject)DataSource).MainObject));
                view.FocusedRow = DataSource.List[0];
            }
        }

        /// <summary>
        /// Imports rows through ExcelImportDlg. For a GTDGoody inside a GTD the dialog fills a
        /// separate list that is then distributed. In every other case the dialog writes straight
        /// into this list, and NDS rates are requested for the owner.
        /// </summary>
        private void bImport_Click(object sender, RoutedEventArgs e)
        {
            // The first path needs both a GTDGoody owner and a GTD above it, because the all-goods
            // option walks the declaration's Goodys.
            if((((SaveObject)DataSource).MainObject as GTDGoody) != null && ((SaveObject)DataSource).MainObject.MainObject as GTD != null)
            {
                BindingList<G44_Data> bindingList = new BindingList<G44_Data>();
                if(ExcelImportDlg.ShowExcelImportDialog(bindingList, DataSource, null, true) == true)
                {
                    // With IsAllGoodys, every main goods item of the declaration receives its own
                    // copies of the imported rows. Otherwise only this list receives the imported
                    // objects.
                    if(ExcelImportDlg.IsAllGoodys == true)
                    {
                        var gtdGoodys = (((SaveObject)DataSource).MainObject.MainObject as GTD).Goodys;
                        foreach(var goody in gtdGoodys)
                        {
                            ((SaveObject)goody.g44).BeginLoad();
                            try
                            {
                                if(ExcelImportDlg.IsClear)
                                    goody.g44.List.Clear();
                                else
                                {
                                    // Without IsClear, rows with no name, no number and a
                                    // DocumentStartDate of MinValue are dropped before appending.
                                    // ToList gathers the matches first, so the list is not changed
                                    // while it is being enumerated.
                                    goody.g44.List.Where(s => string.IsNullOrEmpty(s.DocumentName) && string.IsNullOrEmpty(s.DocumentNum) && s.DocumentStartDate == DateTime.MinValue).ToList().ForEach(s =>
                                    {
                                        goody.g44.List.Remove(s);
                                    });
                                }
                                foreach(var item in bindingList)
                                {
                                    // A new row is built per goods item with that item as owner
                                    // and filled by Assign. The same imported object is therefore
                                    // not placed in several lists.
                                    var newItem = new G44_Data(goody);
                                    ((SaveObject)newItem).Assign(item);
                                    goody.g44.List.Add((G44_Data)newItem);
                                }
                            }
                            finally
                            {
                                ((SaveObject)goody.g44).EndLoad();
                            }
                            // Runs after EndLoad, so the NDS request sees the final list of that
                            // goods item.
                            TryCalcNDSRates(goody);
                        }
                    }
                    else
                    {
                        ((SaveObject)DataSource).BeginLoad();
                        try
                        {
                            // IsClear replaces the whole list. The else branch keeps existing
                            // filled rows and only removes empty ones.
                            if(ExcelImportDlg.IsClear)
                                DataSource.List.Clear();
                            else
                            {
                                DataSource.List.Where(s => string.IsNullOrEmpty(s.DocumentName) && string.IsNullOrEmpty(s.DocumentNum) && s.DocumentStartDate == DateTime.MinValue).ToList().ForEach(s =>
                                {
                                    DataSource.List.Remove(s);
                                });
                            }
                            for(int i = 0; i < bindingList.Count; i++)
                            {
                                // In the single-goods path the imported objects themselves are
                                // added, not copies.
                                DataSource.List.Add(bindingList[i]);
                            }
                        }
                        finally
                        {
                            ((SaveObject)DataSource).EndLoad();
                        }
                    }
                    ((SaveObject)DataSource).DoPropertyChanged("g44");
                }
            }
            else
            {
                // Here the dialog receives DataSource.List directly. On success a property change
                // for g44 is raised and NDS rates are requested for the owner.
                if(ExcelImportDlg.ShowExcelImportDialog(DataSource.List, DataSource, null, false) == true)
                {
                    ((SaveObject)DataSource).DoPropertyChanged("g44");
                    TryCalcNDSRates(((SaveObject)DataSource).MainObject);

                }
 
            }
        }

        /// <summary>
        /// Reorders the list through SortByCode. The button is disabled for KDT goods in
        /// DataSourceChanged.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            DataSource.SortByCode();
        }

        private void OpenNR ()
        {
        }

        private void bNR_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// On unload, blank rows are removed and the list is synced. NDS rates are requested again
        /// only for a GTDGoody that does not use the G40 rate and whose document-code signature
        /// differs from the stored one.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DataSource.RemoveBlankRow();
            DataSource.SyncG44();
            var goody = ((SaveObject)DataSource).MainObject as GTDGoody;
            // Because of short-circuit evaluation, HasDocCodesChanged, and with it the snapshot
            // update, runs only when the first two conditions pass.
            if (goody != null && !goody.ShouldUseG40NdsRate() && HasDocCodesChanged())
            {
                TryCalcNDSRates(((SaveObject)DataSource).MainObject);
            }

        }

        /// <summary>
        /// Requests NDS rates for a goods item once CanRecalculateNds and the declaration's
        /// AutoCalcG47 flag allow it. The copy handlers also call it for other goods items, always
        /// using this control's Tag.
        /// </summary>
        private void TryCalcNDSRates(object obj)
        {
            var goody = obj as GTDGoody;
            // The argument is accepted as object, so any non-GTDGoody becomes null here and is
            // rejected by CanRecalculateNds.
            if (!CanRecalculateNds(goody))
            {
                return;
            }
            var gtd = ((SaveObject)goody).MainObject as GTD;
            // Without AutoCalcG47 on the declaration nothing is recalculated.
            if (gtd == null || !gtd.AutoCalcG47)
            {
                return;
            }
            // When UIService reports that no interaction is possible, rates are requested directly
            // without a layer manager.
            if (!UIService.CanInteract)
            {
                goody.GetNDSRates(true);
                return;
            }
            // With interaction possible, the request runs inside SuppressAutoOpen of the
            // LayerManager from Tag, and disposing it ends the suppression.
            var layerManager = Tag as LayerManager;
            if (layerManager != null)
            {
                using (layerManager.SuppressAutoOpen())
                {
                    goody.GetNDSRates(true);
                }
            }
            else
            {
                // Reached only when Tag is not a LayerManager. The user is asked to recalculate by
                // hand.
                MessageBox.Show("Не удалось выполнить перезапрос ставок НДС. Пожалуйста, выполните пересчёт вручную");
            }
        }

        /// <summary>
        /// Allows recalculation only when the goods item and its declaration are both loaded, the
        /// goods item has a g41 with a non-null Name, and the goods item is still contained in the
        /// declaration's Goodys or ListGoodys.
        /// </summary>
        private static bool CanRecalculateNds(GTDGoody goody)
        {
            if (goody == null || !((SaveObject)goody).IsLoaded)
                return false;
            var gtd = ((SaveObject)goody).MainObject as GTD;
            if (gtd == null || !((SaveObject)gtd).IsLoaded)
                return false;
            // Example: a goods item without a g41 Name returns false, even in a loaded
            // declaration.
            if (goody.g41 == null || goody.g41.Name == null)
                return false;
            // A goods item that still points to a declaration but is contained in neither
            // collection returns false.
            bool isBelongsToGtd = (gtd.Goodys != null && gtd.Goodys.Contains(goody)) ||
                                  (gtd.ListGoodys != null && gtd.ListGoodys.Contains(goody));
            return isBelongsToGtd;
        }
        /// <summary>
        /// Document-code signature captured in DataSourceChanged and refreshed by each
        /// HasDocCodesChanged call.
        /// </summary>
        private string _docCodesSignature = string.Empty;

        /// <summary>
        /// Compares the current signature with the stored one, then stores the current one. A
        /// second call with no edits in between returns false.
        /// </summary>
        private bool HasDocCodesChanged()
        {
            string newSignature = GetDocCodesSignature(DataSource);
            bool changed = !string.Equals(_docCodesSignature, newSignature, StringComparison.Ordinal);
            _docCodesSignature = newSignature;
            return changed;
        }

        /// <summary>
        /// Trimmed, non-blank codes, sorted ordinally and joined with a vertical bar, with
        /// duplicates kept. Example: rows with codes " b", "a", null and "a" give "a|a|b", so
        /// adding a second row with an existing code changes the signature.
        /// </summary>
        private static string GetDocCodesSignature(G44 data)
        {
            if (data?.List == null)
                return string.Empty;
            // A null row yields a null code and is skipped together with blank codes.
            return string.Join("|", data.List.Select(d => d?.DocumentCode).Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim()).OrderBy(c => c, StringComparer.Ordinal));
        }

        /// <summary>
        /// Distinct trimmed, non-blank codes in list order, not sorted. This is the form passed to
        /// NdsRatesContext.
        /// </summary>
        private static string[] GetDocCodes(G44 data)
        {
            if (data?.List == null) return Array.Empty<string>();
            // Example: rows with "b", " a", "b" and "" give ["b", "a"].
            return data.List.Select(d => d?.DocumentCode).Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim()).Distinct(StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Signature over a code array, with duplicates removed and then ordinal sorting. Example:
        /// ["b", "a", "a"] gives "a|b". Unlike the G44 overload, repeating an existing code leaves
        /// this signature unchanged.
        /// </summary>
        private static string GetDocCodesSignature(IEnumerable<string> documentCodes)
        {
            if (documentCodes == null) return string.Empty;
            // The copy and delete handlers compare these signatures before and after their
            // changes, and only a difference leads on to ShouldRecalculateReducedNds.
            return string.Join("|", documentCodes
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Select(c => c.Trim())
                .Distinct(StringComparer.Ordinal)
                .OrderBy(c => c, StringComparer.Ordinal));
        }

        /// <summary>
        /// Decides whether changed document codes alter the NDS rates of a goods item. Goods that
        /// use the G40 rate or have no g33 are excluded.
        /// </summary>
        private static bool ShouldRecalculateReducedNds(
            GTDGoody goody,
            DateTime calculateDate,
            string[] oldDocCodes,
            string[] newDocCodes,
            IDictionary<string, bool> reducedByTnved)
        {
            if (goody == null || reducedByTnved == null) return false;
            // Goods using the G40 rate are left out, as in UserControl_Unloaded.
            if (goody.ShouldUseG40NdsRate()) return false;
            var tnvedChars = goody.g33?.Trim();
            if (string.IsNullOrEmpty(tnvedChars)) return false;
            bool tnvedReducedKnown;
            // reducedByTnved caches, per trimmed g33 value, whether NdsRatesContext has rates at
            // calculateDate. In one bulk copy or delete each g33 value is looked up only once, and
            // the handlers pass the same declaration date for the whole batch.
            if (!reducedByTnved.TryGetValue(tnvedChars, out tnvedReducedKnown))
            {
                tnvedReducedKnown = NdsRatesContext.HasRatesForTnved(calculateDate, tnvedChars);
                reducedByTnved[tnvedChars] = tnvedReducedKnown;
            }
            // When no rates exist for the g33 value, code changes cannot matter and recalculation
            // is skipped.
            if (!tnvedReducedKnown) return false;
            var oldSignature = NdsRatesContext.GetRatesSignature(calculateDate, tnvedChars, oldDocCodes);
            var newSignature = NdsRatesContext.GetRatesSignature(calculateDate, tnvedChars, newDocCodes);
            // Example: old and new code lists that give the same rates signature return false,
            // even though the code lists differ.
            return !string.Equals(oldSignature, newSignature, StringComparison.Ordinal);
        }

        /// <summary>
        /// Swaps the focused row with the one above. The first row does nothing.
        /// </summary>
        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            var item = grid.GetFocusedRow() as G44_Data;
            if (item == null) return;
            var idx = DataSource.List.IndexOf(item);
            if (idx > 0)
            {
                DataSource.List[idx] = DataSource.List[idx - 1];
                DataSource.List[idx - 1] = item;

                // The item keeps its identity after the swap, so focus is first cleared and then
                // set again, which turns the assignment into a real change of the focused row.
                view.FocusedRow = null;
                view.FocusedRow = DataSource.List[idx - 1];
            }
        }

        /// <summary>
        /// Swaps the focused row with the one below. The last row does nothing, and focus is reset
        /// the same way as in bUp_Click.
        /// </summary>
        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            var item = grid.GetFocusedRow() as G44_Data;
            if (item == null) return;
            var idx = DataSource.List.IndexOf(item);
            // Example: with three rows, index 2 fails this check and nothing moves.
            if (idx < DataSource.List.Count - 1)
            {
                DataSource.List[idx] = DataSource.List[idx + 1];
                DataSource.List[idx + 1] = item;

                view.FocusedRow = null;
                view.FocusedRow = DataSource.List[idx + 1];
            }
        }

        /// <summary>
        /// Rejects a typed single character unless it is a digit. Text input longer than one
        /// character is not filtered here.
        /// </summary>
        private void eTIRPageNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text.Length == 1)
            {
                var ch = e.Text[0];
                if (!Char.IsDigit(ch))
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Same filter for other numeric fields. Only one-character input is checked.
        /// </summary>
        private void eNumericField_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text.Length == 1)
            {
                var ch = e.Text[0];
                //только цифры
                if (!Char.IsDigit(ch))
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Puts copies of the selected rows into AppData.Buffer. menu_Loaded enables Paste from
        /// that buffer.
        /// </summary>
        private void itemCopy_Click(object sender, RoutedEventArgs e)
        {
            if (view.SelectedRows != null)
            {
                var lst = new List<object>();
                foreach (var item in view.SelectedRows)
                {
                    // Each buffered entry is a new G44_Data without an owner, filled by Assign
                    // from the selected row.
                    var data = new G44_Data((SaveObject)null);
                    ((SaveObject)data).Assign(item);
                    lst.Add(data);
                }

                // Replaces whatever the buffer held before.
                AppData.Buffer = lst;
            }
        }

        /// <summary>
        /// After confirmation, copies the selected rows to every other goods item in the
        /// declaration's Goodys and ListGoodys. NDS changes are checked only for Goodys.
        /// </summary>
        private void itemCopy_all_Click(object sender, RoutedEventArgs e)
        {
            // Returns when the owner's parent is not a GTD, or when SelectedRows is null and the
            // owner is not a GTDGoody.
            if (view.SelectedRows == null && !(((SaveObject)DataSource).MainObject as GTDGoody != null) || !(((SaveObject)DataSource).MainObject.MainObject as GTD != null))
            {
                return;
            }
            MessageBoxResult result = MessageBox.Show("Копировать выбранные документы  на все дополнительные наименования (включая списочные товары)?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            // Takes a snapshot of the selection, so the loops below work on a fixed set of rows.
            IList<object> list = view.SelectedRows.ToList<object>();
            GTD _gtd = ((SaveObject)DataSource).MainObject.MainObject as GTD;
            // The NDS check and its per-g33 cache exist only when the declaration has AutoCalcG47
            // set.
            bool shouldCheckReducedNds = _gtd?.AutoCalcG47 ?? false;
            Dictionary<string, bool> reducedByTnved = null;
            if (shouldCheckReducedNds)
            {
                reducedByTnved = new Dictionary<string, bool>(StringComparer.Ordinal);
            }
            // For each main goods item, codes are captured before and after the copy, and rates
            // are requested only when the signature changed and ShouldRecalculateReducedNds
            // agrees.
            _gtd.Goodys.ToList<GTDGoody>().ForEach(delegate (GTDGoody s)
            {
                string[] oldDocCodes = null;
                string oldDocSignature = null;
                bool flag = shouldCheckReducedNds;
                if (flag)
                {
                    oldDocCodes = GetDocCodes(s.g44);
                    oldDocSignature = GetDocCodesSignature(oldDocCodes);
                }
                ((SaveObject)s.g44).BeginLoad();
                try
                {
                    foreach (object item in from obj in list
                                            where obj != null && obj is G44_Data
                                            select obj)
                    {
                        // The source goods item is skipped by ID. When the owner is not a
                        // GTDGoody, id2 is null and every goods item receives copies.
                        Guid id = s.ID;
                        Guid? id2 = (((SaveObject)DataSource).MainObject as GTDGoody)?.ID;
                        if (id != id2.GetValueOrDefault() || id2 == null)
                        {
                            // A copy owned by the target goods item, filled while IsLoaded is
                            // false.
                            G44_Data newItem = new G44_Data(s);
                            ((SaveObject)newItem).IsLoaded = false;
                            ((SaveObject)newItem).Assign(item);
                            ((SaveObject)newItem).IsLoaded = true;
                            // Unless the IsCopyFullyEqualDocumentsToOtherGoodys setting is on, a
                            // row is skipped when the target already has the same code, number and
                            // date. With the setting on, exact duplicates are added too.
                            if (AppData.Properties.G44Property.IsCopyFullyEqualDocumentsToOtherGoodys || !s.g44.List.Any((G44_Data d) => d.DocumentCode == newItem.DocumentCode && d.DocumentNum == newItem.DocumentNum && d.DocumentDate == newItem.DocumentDate))
                            {
                                s.g44.List.Add(newItem);
                            }
                        }
                    }
                }
                finally
                {
                    ((SaveObject)s.g44).EndLoad();
                }
                // Runs after EndLoad, so GetDocCodes sees the finished list.
                bool flag2 = shouldCheckReducedNds;
                if (flag2)
                {
                    string[] newDocCodes = GetDocCodes(s.g44);
                    string newDocSignature = GetDocCodesSignature(newDocCodes);
                    // The cheap signature comparison comes first, and ShouldRecalculateReducedNds
                    // is queried only when the codes actually changed.
                    bool flag3 = !string.Equals(oldDocSignature, newDocSignature, StringComparison.Ordinal) && ShouldRecalculateReducedNds(s, _gtd.DateCalculate, oldDocCodes, newDocCodes, reducedByTnved);
                    if (flag3)
                    {
                        TryCalcNDSRates(s);
                    }
                }
            });
            // List goods receive the same copies with the same skip and duplicate rules, but
            // without any NDS check.
            _gtd.ListGoodys.ToList<GTDGoody>().ForEach(delegate (GTDGoody s)
            {
                ((SaveObject)s.g44).BeginLoad();
                try
                {
                    foreach (object item in from obj in list
                                            where obj != null && obj is G44_Data
                                            select obj)
                    {
                        Guid id3 = s.ID;
                        Guid? id3d = (((SaveObject)DataSource).MainObject as GTDGoody)?.ID;
                        // Same skip rule as above: the source goods item is excluded by ID.
                        if (id3 != id3d.GetValueOrDefault() || id3d == null)
                        {
                            G44_Data newItem2 = new G44_Data(s);
                            ((SaveObject)newItem2).IsLoaded = false;
                            ((SaveObject)newItem2).Assign(item);
                            ((SaveObject)newItem2).IsLoaded = true;
                            // Same duplicate rule as for the main goods.
                            if (AppData.Properties.G44Property.IsCopyFullyEqualDocumentsToOtherGoodys || !s.g44.List.Any((G44_Data d) => d.DocumentCode == newItem2.DocumentCode && d.DocumentNum == newItem2.DocumentNum && d.DocumentDate == newItem2.DocumentDate))
                            {
                                s.g44.List.Add(newItem2);
                            }
                        }
                    }
                }
                finally
                {
                    ((SaveObject)s.g44).EndLoad();
                }
            });
        }


 

        /// <summary>
        /// Appends a new row for this owner for every G44_Data in the buffer, without checking for
        /// duplicates. It then recalculates the string value and requests NDS rates for the owner.
        /// </summary>
        private void itemPaste_Click(object sender, RoutedEventArgs e)
        {
            ((SaveObject)DataSource).IsLoaded = false;
            // When the buffer is not an object list, nothing is added, but the IsLoaded toggling
            // and the recalculation below still run.
            var items = AppData.Buffer as System.Collections.Generic.IList<object>;
            if(items != null)
            {
                foreach(var item in items)
                {
                    // Buffer entries of other types are ignored.
                    if(item != null && item is G44_Data)
                    {
                        var data = new G44_Data(((SaveObject)DataSource).MainObject);
                        ((SaveObject)data).Assign(item);
                        DataSource.List.Add(data);
                    }
                }
            }
            ((SaveObject)DataSource).IsLoaded = true;
            ((SaveObject)DataSource).ReCalcStringValue();
            // Requested after IsLoaded is back to true, which CanRecalculateNds needs for the
            // goods item.
            TryCalcNDSRates(((SaveObject)DataSource).MainObject);

        }

        /// <summary>
        /// After confirmation, removes from every goods item in Goodys and ListGoodys, including
        /// the current one, every row whose code, number and date match a selected row.
        /// </summary>
        private void delItemsAlll_Click(object sender, RoutedEventArgs e)
        {
            // Same guard as in itemCopy_all_Click.
            if (view.SelectedRows == null && !(((SaveObject)DataSource).MainObject as GTDGoody != null) || !(((SaveObject)DataSource).MainObject.MainObject as GTD != null))
            {
                return;
            }
            MessageBoxResult result = MessageBox.Show("Удалить выбранные документы со всех дополнительных наименований?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            // Snapshot of the selection, taken before any removals change the grid.
            IList<object> list = view.SelectedRows.ToList();
            GTD _gtd = ((SaveObject)DataSource).MainObject.MainObject as GTD;
            bool shouldCheckReducedNds = _gtd?.AutoCalcG47 ?? false;
            Dictionary<string, bool> reducedByTnved = null;
            HashSet<GTDGoody> mainGoodys = null;
            if (shouldCheckReducedNds)
            {
                reducedByTnved = new Dictionary<string, bool>(StringComparer.Ordinal);
                // Only main goods get the before-and-after NDS check. The set lets list goods be
                // told apart quickly.
                mainGoodys = new HashSet<GTDGoody>(_gtd.Goodys);
            }
            // Both collections are merged so one loop handles them. A null collection is skipped.
            List<GTDGoody> allGoodys = new List<GTDGoody>();
            var gtdGoodys = _gtd.Goodys;
            if (gtdGoodys != null)
            {
                allGoodys.AddRange(gtdGoodys);
            }
            var listGoodys = _gtd.ListGoodys;
            if (listGoodys != null)
            {
                allGoodys.AddRange(listGoodys);
            }
            // The current goods item is not excluded, so the selected rows themselves are removed
            // as well, because they match by value.
            allGoodys.ForEach(delegate (GTDGoody s)
            {
                string[] oldDocCodes = null;
                string oldDocSignature = null;
                // True only with AutoCalcG47 and a main goods item.
                bool flag = shouldCheckReducedNds && mainGoodys.Contains(s);
                if (flag)
                {
                    oldDocCodes = GetDocCodes(s.g44);
                    oldDocSignature = GetDocCodesSignature(oldDocCodes);
                }
                ((SaveObject)s.g44).BeginLoad();
                try
                {
                    IEnumerable<object> items = from obj in list
                                                where obj != null && obj is G44_Data
                                                select obj;
                    foreach (object item in items)
                    {
                        // A temporary copy that only provides the key values for matching. It is
                        // never added to any list.
                        G44_Data newItem = new G44_Data(((SaveObject)DataSource).MainObject);
                        ((SaveObject)newItem).Assign(item);
                        // Every matching row is removed, not just the first. ToList gathers
                        // matches before removal.
                        foreach (var existing in s.g44.List.Where((G44_Data d) => d.DocumentCode == newItem.DocumentCode && d.DocumentNum == newItem.DocumentNum && d.DocumentDate == newItem.DocumentDate).ToList())
                        {
                            s.g44.List.Remove(existing);
                        }
                    }
                }
                finally
                {
                    ((SaveObject)s.g44).EndLoad();
                }
                bool flag2 = flag;
                if (flag2)
                {
                    string[] newDocCodes = GetDocCodes(s.g44);
                    string newDocSignature = GetDocCodesSignature(newDocCodes);
                    // Same two-stage check as in the copy handler.
                    bool flag3 = !string.Equals(oldDocSignature, newDocSignature, StringComparison.Ordinal) && ShouldRecalculateReducedNds(s, _gtd.DateCalculate, oldDocCodes, newDocCodes, reducedByTnved);
                    if (flag3)
                    {
                        TryCalcNDSRates(s);
                    }
                }
            });
        }

        /// <summary>
        /// Paste is enabled whenever the buffer is non-null, even if it holds no G44_Data.
        /// itemPaste_Click then skips the other entries.
        /// </summary>
        private void menu_Loaded(object sender, RoutedEventArgs e)
        {
            itemPaste.IsEnabled = AppData.Buffer != null;
        }

        /// <summary>
        /// Opens the instruction for the g44 section of this data source.
        /// </summary>
        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(DataSource, "g44");
        }


        /// <summary>
        /// A null value is treated as an empty code. LoadConfig runs first because it collapses
        /// expDocument, so the expansion for the listed codes has to come afterwards.
        /// </summary>
        private void ePresentedDocumentModeCode_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            string newCode = e.NewValue as string;
            if (newCode == null)
                newCode = "";
            LoadConfig(newCode);
            // This list differs from _diapozonCodov: it has 10041 and 10042 but not 10016, 10019
            // or 10020.
            string[] source = new string[] { "10011", "10012", "10013", "10014", "10015", "10017", "10018", "10041", "10042" };

            if (source.Contains(newCode))
                expDocument.IsExpanded = true;
            

        }

        /// <summary>
        /// Restyles the form for a document code. All collected controls lose their style, the
        /// expanders are reset, and then each component listed in DesignForms for code '-' or for
        /// the given code is styled or expanded. IsLoadingConfig is true for the whole run and
        /// reset in finally.
        /// </summary>
        public void LoadConfig(string code)
        {
            // Set first and cleared in finally, so it stays true only while this method runs, even
            // when the query throws.
            IsLoadingConfig = true;
            try
            {
                //убрать со всех контролов выделение, если он есть
                foreach (var c in fControls)
                {
                    // Setting Style to null removes highlighting left over from the previous code.
                    if (c is FrameworkElement)
                        ((FrameworkElement)c).Style = null;  //удаление стиля с контрола
                }
                //раскрытие и закрытие expander
                expMDP.IsExpanded = code == "02024";
                expDocument.IsExpanded = false;
                expProcess.IsExpanded = false;
                
                // Uses the shared AppData.Connection, which must already be open, because
                // ExecuteReader does not open it.
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = AppData.Connection;
                //формируем запрос для выбора всех контролов выделеных стилем текущего кода и базового кода - для дефолтных значений
                cmd.CommandText = @"select [component],[code] from [DesignForms] where [code]='-'
union all
select [component],[code] from [DesignForms] where [code]=@code";
                // The code goes in as a parameter rather than being put into the SQL text.
                cmd.Parameters.AddWithValue("@code", code);
                // The reader is disposed when the loop ends, which frees the shared connection for
                // other commands.
                using (SqlDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Only rows for '-' or for this code are passed on. The rows for '-' apply
                        // to every code.
                        if (((string)rdr["code"] == "-" || (string)rdr["code"] == code))
                        {
                            SetStyleControl((string)rdr["component"]);  //выделение обязательного контрола
                        }
                    }
                }
            }
            finally
            {
                // Reset even when the query or a style change throws.
                IsLoadingConfig = false;
            }
        }
        //установка стиля для контрола по имени контрола с учетом родительского контрола
        private void SetStyleControl(string componentName)
        {
            // The three expander names open their expander instead of styling a control.
            if (componentName == "expMDP")
            {
                expMDP.IsExpanded = true;
                return;
            }
            if (componentName == "expProcess")
            {
                expProcess.IsExpanded = true;
                return;
            }
            if (componentName == "expDocument")
            {
                expDocument.IsExpanded = true;
                return;
            }

            // A name of the form parent.child styles the child only under a parent with that name.
            // Example: "expProcess.eX" gives nameParent "expProcess" and nameCont "eX". Any other
            // number of dots keeps the whole string as the control name.
            string nameCont = componentName, nameParent = "";
            //проверяем наличие имени родительского объекта
            string[] arr = componentName.Split('.');
            if (arr != null && arr.Length == 2)
            {
                nameCont = arr[1];
                nameParent = arr[0];
            }

            //ищем контрол по имени и выделяем его
            foreach (var c in fControls)
            {
                // Every collected control with the matching name is styled, not just the first one
                // found.
                if (c is FrameworkElement)
                {
                    FrameworkElement fe = (FrameworkElement)c;
                    // Comparison is exact and case-sensitive, so DesignForms entries must match
                    // the XAML names.
                    if (fe.Name == nameCont)
                    {
                        if (nameParent == "")
                            fe.Style = styleGTDTextEditGray;
                        else
                        {
                            //если parent не пустой то поднимаемся по дереву и проверяем имя родителя
                            FrameworkElement feParent = fe;
                            // The walk starts at the control itself and follows logical parents.
                            // It stops at the first non-FrameworkElement parent or the tree root
                            // without styling.
                            while (feParent != null)
                            {
                                if (feParent.Name == nameParent)  //если имя родителя совпало - выделяем контрол
                                {
                                    fe.Style = styleGTDTextEditGray;
                                    break;
                                }
                                // Parent is the logical parent, so only logical ancestors are
                                // checked.
                                feParent = feParent.Parent as FrameworkElement;
                            }
                        }
                    }
                }
            }
        }

        private void EPresentedDocumentModeCode_OnLostFocus(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Copies the selected rows to the list goods whose TotalGoodyID equals the current goods
        /// item's ID. The owner's parent may be a GTD or a KTS2, and any other parent throws.
        /// </summary>
        private void itemCopyonetoall_Click(object sender, RoutedEventArgs e)
        {
            // Returns only when SelectedRows is null and the owner is not a GTDGoody. The next
            // check catches a non-GTDGoody owner in every other case.
            if (view.SelectedRows == null && !(((SaveObject)DataSource).MainObject as GTDGoody != null))
            {
                return;
            }
            GTDGoody gtdgoody = ((SaveObject)DataSource).MainObject as GTDGoody;
            if (gtdgoody == null)
            {
                return;
            }
            GTD _gtdmain = ((SaveObject)gtdgoody).MainObject as GTD;
            List<GTDGoody> ListGoodys;
            if (_gtdmain == null)
            {
                // For a KTS2 parent its ListGoodys are cast to GTDGoody. Without a GTD or KTS2
                // parent the copy is aborted with an exception.
                KTS2 _ktmain = ((SaveObject)gtdgoody).MainObject as KTS2;
                if (_ktmain == null)
                {
                    throw new Exception("Не удалось скопировать. eG44_R2.itemCopyonetoall_Click()");
                }
                ListGoodys = _ktmain.ListGoodys.Cast<GTDGoody>().ToList<GTDGoody>();
            }
            else
            {
                ListGoodys = _gtdmain.ListGoodys.ToList<GTDGoody>();
            }
            MessageBoxResult result = MessageBox.Show("Копировать выбранные документы  на списочные товары?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            List<object> list = view.SelectedRows.ToList<object>();
            // Example: with owner ID X, only list goods whose TotalGoodyID is X receive copies.
            var _list = from s in ListGoodys.Cast<GTDGoody>()
                where s.TotalGoodyID == gtdgoody.ID
                select s;
            // A goods item with no g44 is skipped.
            foreach (GTDGoody goody in _list.ToList<GTDGoody>())
            {
                if (goody != null && goody.g44 != null)
                {
                    // Duplicates are judged on code, number, name and date, and the
                    // IsCopyFullyEqualDocumentsToOtherGoodys setting is not consulted. The filter
                    // is fully evaluated by ToList before any row is added, so two identical
                    // selected rows are both added. Every selected row must be a G44_Data, or Cast
                    // throws. No load bracketing or NDS request happens here.
                    list.Cast<G44_Data>().Where((G44_Data s) => !goody.g44.List.Any((G44_Data d) => d.DocumentCode == s.DocumentCode && d.DocumentNum == s.DocumentNum && d.DocumentName == s.DocumentName && d.DocumentDate == s.DocumentDate)).ToList().ForEach(delegate (G44_Data s)
                    {
                        G44_Data d2 = new G44_Data(goody);
                        ((SaveObject)d2).Assign(s);
                        goody.g44.List.Add(d2);
                    });
                }
            }
        }

        /// <summary>
        /// Backspace or Delete clears the whole value of the temporary import code combo, not one
        /// character.
        /// </summary>
        private void ETemporaryImportCode_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                (sender as ComboBoxEdit).EditValue = null;
            }
        }

        /// <summary>
        /// For a total goods item, removes rows matching a selected row by code, number and date
        /// from its list goods, then removes the same matches from the total goods item itself. No
        /// NDS recalculation follows.
        /// </summary>
        private void delItemsAllfromListGoodys_Click(object sender, RoutedEventArgs e)
        {
            if (view.SelectedRows == null && !(((SaveObject)DataSource).MainObject as GTDGoody != null) || !(((SaveObject)DataSource).MainObject.MainObject as GTD != null))
            {
                return;
            }
            // Only a total goods item continues. The menu item is enabled under the same condition
            // in DataSourceChanged.
            GTDGoody gtdGoody = ((SaveObject)DataSource).MainObject as GTDGoody;
            if (gtdGoody == null || !gtdGoody.IsTotalGoody)
            {
                return;
            }
            MessageBoxResult result = MessageBox.Show("Удалить выбранные документы с товаров списка?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            // Snapshot of the selection, taken before rows are removed from the owner's own list.
            List<object> list = view.SelectedRows.ToList<object>();
            // Collects a temporary key copy per selected row for each list goods item visited, and
            // drives the second removal pass over the owner's list.
            List<G44_Data> remlist = new List<G44_Data>();
            (from s in ((GTD)((SaveObject)DataSource).MainObject.MainObject).ListGoodys
             where s.TotalGoodyID == gtdGoody.ID
             select s).ToList().ForEach(delegate (GTDGoody s)
             {
                 ((SaveObject)s.g44).BeginLoad();
                 try
                 {
                     foreach (object item in from obj in list
                                             where obj != null && obj is G44_Data
                                             select obj)
                     {
                         // Key holder only, built for matching and never added to any list.
                         G44_Data newItem = new G44_Data(((SaveObject)DataSource).MainObject);
                         ((SaveObject)newItem).Assign(item);
                         // ToList collects all matches first, and then each one is removed.
                         foreach (var d2 in s.g44.List.Where((G44_Data d) => d.DocumentCode == newItem.DocumentCode && d.DocumentNum == newItem.DocumentNum && d.DocumentDate == newItem.DocumentDate).ToList())
                         {
                             s.g44.List.Remove(d2);
                         }
                         // Added once per list goods item, so remlist can hold several copies of
                         // the same keys.
                         remlist.Add(newItem);
                     }
                 }
                 finally
                 {
                     ((SaveObject)s.g44).EndLoad();
                 }
             });
            // Removes every row with matching code, number and date from the owner's own list.
            // Repeated keys find nothing the second time.
            foreach (G44_Data item2 in remlist.Distinct<G44_Data>())
            {
                G44_Data newItem2 = new G44_Data(((SaveObject)DataSource).MainObject);
                ((SaveObject)newItem2).Assign(item2);
                foreach (var existing in gtdGoody.g44.List.Where((G44_Data d) => d.DocumentCode == newItem2.DocumentCode && d.DocumentNum == newItem2.DocumentNum && d.DocumentDate == newItem2.DocumentDate).ToList())
                {
                    gtdGoody.g44.List.Remove(existing);
                }
            }
            remlist.Clear();
        }

        /// <summary>
        /// When the newly bound list contains any code from _diapozonCodov, the document expander
        /// opens. The cast requires the items source to be a BindingList of G44_Data, and a null
        /// source is skipped.
        /// </summary>
        private void Grid_OnItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            BindingList<G44_Data> items = (BindingList<G44_Data>)grid.ItemsSource;
            if (items != null && items.Any((G44_Data s) => _diapozonCodov.Contains(s.DocumentCode)))
            {
                expDocument.IsExpanded = true;
            }
        }

        /// <summary>
        /// Codes that open expDocument when the grid is bound. The document-code field uses a
        /// different list in ePresentedDocumentModeCode_EditValueChanged.
        /// </summary>
        private readonly string[] _diapozonCodov = new string[] { "10011", "10012", "10013", "10014", "10015", "10016", "10017", "10018", "10019", "10020" };

        /// <summary>
        /// Asks for goods numbers and copies the selected rows to those main goods. A total goods
        /// item also passes them to its list goods. The NDS check covers only the main goods.
        /// </summary>
        private void itemCopyonetoSelectabled_Click(object sender, RoutedEventArgs e)
        {
            if (view.SelectedRows == null && !(((SaveObject)DataSource).MainObject as GTDGoody != null) || !(((SaveObject)DataSource).MainObject.MainObject as GTD != null))
            {
                return;
            }

            // Nothing is copied unless the dialog returns true and its text box is non-empty.
            CopyG44_selectGoodys_simple_win w = new CopyG44_selectGoodys_simple_win();
            w.ShowDialog();
            if (w.DialogResult != true)
            {
                return;
            }
            List<int> goody_nums = new List<int>();
            if (string.IsNullOrEmpty(w.Box_gnums.Text))
            {
                return;
            }

            // Spaces are removed and the text is split on commas. Example: "2, 4-6,9" becomes "2",
            // "4-6" and "9".
            var _list = w.Box_gnums.Text.Replace(" ", "").Split(',');
            if (!_list.Any())
            {
                return;
            }
            // Each part is either a single number or a range. Parts that fail to parse are
            // skipped.
            foreach (string item in _list)
            {
                if (item.Contains("-"))
                {
                    string[] _diap = item.Split('-');
                    int _n;
                    int _n1;
                    // The non-short-circuit & runs both parses. Parts beyond the second are
                    // ignored, so "3-5-7" means 3 to 5, and "-5" fails because its first part is
                    // empty.
                    if (_diap.Length > 1 && int.TryParse(_diap[0], out _n) & int.TryParse(_diap[1], out _n1))
                    {
                        if (_n > _n1)
                        {
                            int _t = _n1;
                            _n1 = _n;
                            _n = _t;
                        }
                        // Reversed ranges are swapped first, so "5-3" adds 3, 4 and 5 inclusive.
                        for (int i = _n; i <= _n1; i++)
                        {
                            goody_nums.Add(i);
                        }
                    }
                }
                else
                {
                    int _n;
                    if (int.TryParse(item, out _n))
                    {
                        goody_nums.Add(_n);
                    }
                }
            }
            // Numbers are capped, deduplicated and sorted here. When nothing was parsed, the
            // method returns below.
            if (goody_nums.Any())
            {
                // The cap is the count of main goods. Example: with 7 goods, "2,4-6,9" keeps 2, 4,
                // 5 and 6.
                int _max = (((SaveObject)DataSource).MainObject.MainObject as GTD).Goodys.Count;
                goody_nums = goody_nums.Where(s => s <= _max).Distinct().OrderBy(s => s).ToList();
                // The current goods number is removed. After Distinct it occurs at most once, so
                // continuing the example with current number 4 gives 2, 5 and 6.
                goody_nums.Remove(((GTDGoody)((SaveObject)DataSource).MainObject).GoodyNum);

            }
            if (!goody_nums.Any())
            {
                return;
            }
            // Snapshot of the selection used for every target goods item.
            IList<object> list = view.SelectedRows.ToList<object>();
            var _gtd = (((SaveObject)DataSource).MainObject.MainObject as GTD);
            bool shouldCheckReducedNds = _gtd?.AutoCalcG47 ?? false;
            Dictionary<string, bool> reducedByTnved = null;
            if (shouldCheckReducedNds)
            {
                reducedByTnved = new Dictionary<string, bool>(StringComparer.Ordinal);
            }

            // Only main goods whose GoodyNum is in goody_nums are processed. The rest return early
            // from the delegate.
            _gtd.Goodys.ToList<GTDGoody>().ForEach(delegate (GTDGoody s)
            {
                if (!goody_nums.Contains(s.GoodyNum))
                {
                    return;
                }

                string[] oldDocCodes = null;
                string oldDocSignature = null;
                bool flag = shouldCheckReducedNds;
                if (flag)
                {
                    oldDocCodes = GetDocCodes(s.g44);
                    oldDocSignature = GetDocCodesSignature(oldDocCodes);
                }
                ((SaveObject)s.g44).BeginLoad();
                try
                {
                    foreach (object item2 in from obj in list
                                             where obj != null && obj is G44_Data
                                             select obj)
                    {
                        // Built with this editor's owner as constructor argument, filled while
                        // IsLoaded is false, then added to the target's list.
                        G44_Data newItem2 = new G44_Data(((SaveObject)DataSource).MainObject);


                        ((SaveObject)newItem2).IsLoaded = false;
                        ((SaveObject)newItem2).Assign(item2);
                        ((SaveObject)newItem2).IsLoaded = true;
                        // Same duplicate rule as in itemCopy_all_Click: code, number and date,
                        // unless copying exact duplicates is enabled.
                        if (AppData.Properties.G44Property.IsCopyFullyEqualDocumentsToOtherGoodys || !s.g44.List.Any((G44_Data d) => d.DocumentCode == newItem2.DocumentCode && d.DocumentNum == newItem2.DocumentNum && d.DocumentDate == newItem2.DocumentDate))
                        {
                            s.g44.List.Add(newItem2);
                        }
                    }

                    // List goods of a total goods item are filled inside the main item's load
                    // bracket, and each one has its own BeginLoad/EndLoad.
                    if (s.IsTotalGoody)
                    {
                        // List goods are chosen by TotalGoodyID equal to the target's ID. They are
                        // not checked for NDS changes.
                        _gtd.ListGoodys.Where(d => d.TotalGoodyID == s.ID).ForEach(l =>
                        {
                            ((SaveObject)l.g44).BeginLoad();
                            try
                            {
                                foreach (object item2 in from obj in list
                                                         where obj != null && obj is G44_Data
                                                         select obj)
                                {
                                    G44_Data newItem2 = new G44_Data(((SaveObject)DataSource).MainObject);
                                    ((SaveObject)newItem2).IsLoaded = false;
                                    ((SaveObject)newItem2).Assign(item2);
                                    ((SaveObject)newItem2).IsLoaded = true;
                                    if (AppData.Properties.G44Property.IsCopyFullyEqualDocumentsToOtherGoodys || !l.g44.List.Any((G44_Data d) => d.DocumentCode == newItem2.DocumentCode && d.DocumentNum == newItem2.DocumentNum && d.DocumentDate == newItem2.DocumentDate))
                                    {
                                        l.g44.List.Add(newItem2);
                                    }
                                }
                            }
                            finally
                            {
                                ((SaveObject)l.g44).EndLoad();
                            }
                        });
                    }

                }
                finally
                {
                    ((SaveObject)s.g44).EndLoad();
                }

                // Compares codes after EndLoad and requests NDS rates for the main goods item only
                // when the signature changed and the rates differ.
                if (flag)
                {
                    string[] newDocCodes = GetDocCodes(s.g44);
                    string newDocSignature = GetDocCodesSignature(newDocCodes);
                    bool flag2 = !string.Equals(oldDocSignature, newDocSignature, StringComparison.Ordinal) && ShouldRecalculateReducedNds(s, _gtd.DateCalculate, oldDocCodes, newDocCodes, reducedByTnved);
                    if (flag2)
                    {
                        TryCalcNDSRates(s);
                    }
                }
            });

            
        }

    }
}
