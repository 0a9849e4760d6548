/*
 * Edits the document rows (G44_Data) of one G44 object in a DevExpress grid, with the G44 supplied
 * through the DataSource dependency property. Assigning DataSource runs DataSourceChanged, which
 * blanks the organization fields on every row, makes sure there is at least one row, sets button
 * states from the owner's type, and stores a sorted signature of the document codes. Grid commands
 * add, delete, reorder, import from Excel, copy through AppData.Buffer, and copy to or delete from
 * other goods of the parent GTD. When rows are copied into main goods, the code lists before and
 * after are compared, and TryCalcNDSRates is called only when ShouldRecalculateReducedNds finds a
 * rate difference. Changing ePresentedDocumentModeCode calls LoadConfig, which reads the
 * DesignForms table and grays the named editors; on unload, blank rows are removed, SyncG44 runs,
 * and NDS rates are requested again if the stored code signature differs.
 */
using BrokerDataClasses.Service;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using CommonControl;
using Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using Sector.Core;

namespace Broker.GTD
{
    using GTD = BrokerDataClasses.GTD;

    /// <summary>
    /// Логика взаимодействия для eG44_.xaml
    /// </summary>
    public partial class eG44_ : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Gray style looked up once in the constructor. SetStyleControl assigns it to editors
        /// listed in DesignForms, and LoadConfig first sets every collected editor back to a null
        /// style, so only the current code's components stay gray.
        /// </summary>
        private Style styleGTDTextEditGray;


        /// <summary>
        /// Editors of the four listed types under gridRoot, gathered once in the constructor.
        /// LoadConfig and SetStyleControl search only this list, so an editor outside gridRoot or
        /// of another type is never restyled.
        /// </summary>
        private readonly List<object> fControls;

        public eG44_()
        {
            this.InitializeComponent();

            // One settings object is shared by the five date columns. With NullValue set to
            // DateTime.MinValue, an empty cell maps to that value, which is what the import filter
            // below tests DocumentStartDate against.
            DateEditSettings settings = new DateEditSettings();
            settings.NullValue = DateTime.MinValue;
            this.cDocumentDate.EditSettings = settings;
            this.cDocumentStartDate.EditSettings = settings;
            this.cDocumentEndDate.EditSettings = settings;
            this.cPresentingLackingDate.EditSettings = settings;
            this.cProcessingPeriod.EditSettings = settings;

            this.eTemporaryImportCode.ItemsSource = BrokerDataClasses.AppData.Dictionarys.GetDictionary(34).List;//ТЕМПОРАРНЫЙ ВВОЗ 
            this.ComboBoxEdit_PreviousDocNumPriznac.ItemsSource = (PriznacModelDictionary.GetAllSprPriznac());

            // Must run after InitializeComponent, because that call creates the editors. The list
            // is fixed from then on, so editors created later are not reached by LoadConfig.
            fControls = DesignEditorWindow.GetControlsByType(this.gridRoot, typeof(TextEdit), typeof(DateEdit), typeof(ComboBoxEdit), typeof(DateEditor));

            // FindResource throws if the key is missing, so the GTDTextEditGray style must be
            // reachable from this control's resources when the constructor runs.
            styleGTDTextEditGray = (Style)this.FindResource("GTDTextEditGray");

        }

        /// <summary>
        /// The change callback does all per-object setup, so the grid is only rebound when a
        /// different G44 is assigned; WPF does not call it when the same object is set again.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register
            (
                "DataSource",
                typeof(G44),
                typeof(eG44_),
                new PropertyMetadata(DataSourceChanged)
            );

        /// <summary>
        /// Receives keyboard focus after bAdd_Click appends a row, so typing continues in
        /// ePresentedDocumentModeCode of the new row.
        /// </summary>
        public UIElement DefaultElement => this.ePresentedDocumentModeCode;

        #region Events
        /// <summary>
        /// Enter moves focus to the next editor and marks the key handled. On
        /// ePresentedDocumentModeCode it first looks up the typed text in dictionary 33 for the
        /// declaration date. F2 opens the picker that belongs to the editor that sent the key.
        /// </summary>
        private void KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (sender == this.ePresentedDocumentModeCode)
                {
                    bool IsOpen = false;
                    // The dictionary version is chosen by the declaration's date from GTDService,
                    // so a code is accepted only if the version for that date knows it.
                    DateTime date = GTDService.GetDocumentDate(this.DataSource);
                    BaseDictionary dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(33, date);
                    sprDocumentCodeRec rec = null;

                    if (!IsOpen)
                    {
                        // If dictionary 33 is not a sprDocumentCode, rec stays null and IsOpen
                        // stays false, so Enter neither opens the picker nor fills the row; it
                        // only moves focus.
                        sprDocumentCode dcodes = dict as sprDocumentCode;
                        if (dcodes != null)
                        {
                            rec = dcodes.GetDocumentCodeByCode((sender as TextEdit).Text);
                            if (dcodes != null)
                                IsOpen = rec == null;
                        }
                    }

                    // A typed code with no matching record opens the picker so the user can
                    // choose. A matching record is copied into the focused row through
                    // SaveObject.Assign, and nothing is copied if the focused row is not a
                    // SaveObject.
                    if (IsOpen)
                        this.OpenDocumentCode();
                    else if (rec != null)
                    {
                        (this.view.FocusedRow as SaveObject)?.Assign(rec);
                    }
                }

                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;

                // Enter on ePresentingLackingDate while the focused row is still logically empty
                // leaves the editor. button1_Click is reused with null arguments because it does
                // not read them.
                if (sender == this.ePresentingLackingDate && RowData is not null && RowData.IsLogicalEmpty)
                {
                    this.button1_Click(null, null);
                }
            }
            else if (e.Key == Key.F2)
            {
                // Each F2 target reuses its link click handler; editors not listed here ignore F2.
                if (sender == this.ePresentedDocumentModeCode)
                    this.OpenDocumentCode();
                else if (sender == this.eCustomsCode)
                    this.linkCustomsCode_Click(sender, null);
                else if (sender == this.eCustomsPaymentModeCodeType)
                    this.linkCustomsPaymentModeCodeType_Click(sender, null);
                else if (sender == this.eCountryCode)
                    this.linkCountryCode_Click(sender, null);
                else if (sender == this.eSpecialSimplifiedCode)
                    this.linkSpecialSimplifiedCode_Click(sender, null);
            }
        }

        /// <summary>
        /// Resets and binds the grid for a newly assigned G44. Assigning null, or an object that is
        /// not a G44, throws.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new Exception("eG44_.DataSource не может быть null.");
            }
            var instance = (eG44_)sender;

            if (e.NewValue is G44)
            {
                var data = (G44)e.NewValue;
                // Goods of the KDTGoody and KDTKTSGoody types keep a fixed document order: sorting
                // and the up/down buttons are disabled and dimmed to half opacity. Every other
                // owner type re-enables them, which matters because the same control instance can
                // receive several data sources in turn.
                if (data.MainObject is BrokerDataClasses.KDT.KDTGoody || data.MainObject is BrokerDataClasses.KDTKTS.KDTKTSGoody)
                {

                    instance.button2.IsEnabled = false; //скрыть упорядочить коды док
                     
                    instance.bUp.IsEnabled = false;
                    instance.bUp.Opacity = 0.5;
                    instance.bDown.IsEnabled = false;
                    instance.bDown.Opacity = 0.5;
                }
                else
                {
                    instance.button2.IsEnabled = true;
                  
                    instance.bUp.IsEnabled = true;
                    instance.bUp.Opacity = 1;
                    instance.bDown.IsEnabled = true;
                    instance.bDown.Opacity = 1;
                }

                // The organization fields of each row are blanked while the row's IsLoaded is
                // lowered. The finally block raises it again even if one of the Clear calls
                // throws, and the G44's own flag is raised only after all rows are done.
                data.IsLoaded = false;
                foreach (var row in data.List)
                {
                    try
                    {
                        row.IsLoaded = false;
                        row.OrganizationName = "";
                        row.ShortName = "";
                        row.PlaceProcessing.Clear();
                        row.AddressOrganization.Clear();
                        row.IdentityCardOrganization.Clear();
                        row.IIN = "";
                        row.BIN = "";
                        row.ITN = "";
                        row.OrganizationLanguage = "";

                    }
                    finally
                    {
                        row.IsLoaded = true;
                    }
                    
                }
                data.IsLoaded = true;
                // Called after the flags are back to true, once for the whole list rather than
                // once per row.
                data.ReCalcStringValue();

                // ItemsSource is set before a placeholder is added, so the added row reaches the
                // grid through the list's change notification.
                instance.grid.ItemsSource = data.List;
                if (data.List.Count == 0)
                {
                    G44_Data temp = new G44_Data(data.MainObject);
                    temp.Init();
                    data.List.Add(temp);
                }
                // The last row gets focus. For a list of three rows that is index 2; for an empty
                // list it is the placeholder just added at index 0.
                instance.view.FocusedRow = data.List[data.List.Count - 1];


                // Owners of type KTSGoody2 hide the copy-to-all and delete-from-all menu items.
                if (data.MainObject is BrokerDataClasses.KTS.KTSGoody2)
                {
                    instance.itemCopyAll.Visibility = Visibility.Collapsed;
                    instance.itemCopyAll_2.Visibility = Visibility.Collapsed;
                    instance.delItemsAlll.Visibility = Visibility.Collapsed;
                }

                GTDGoody gdy = data.MainObject as GTDGoody;

                // Without a GTDGoody owner, all three items are disabled. Copying to list goods
                // and deleting from them need a total goody, and delete-from-all is refused when
                // IsListGoodys is set.
                instance.itemCopyonetoall.IsEnabled = gdy != null && gdy.IsTotalGoody;
                instance.delItemsAlll.IsEnabled = gdy != null && !gdy.IsListGoodys;
                instance.delItemsAllfromListGoodys.IsEnabled = gdy != null && gdy.IsTotalGoody;

                // Rows are synchronized before editing only for GTDGoody owners.
                if (gdy != null)
                    data.SyncG44_beforeopenG44();
                // Baseline for HasDocCodesChanged. UserControl_Unloaded compares the codes against
                // it to decide whether NDS rates must be requested again.
                instance._docCodesSignature = GetDocCodesSignature(data);

                // Binds this control's DeclarationScope.ResolutionProperty one way to Resolution
                // on the owner's owner, so the value follows the declaration and this control
                // never writes it back.
                var docCodeBinding = new System.Windows.Data.Binding("MainObject.MainObject.Resolution")
                {
                    Source = data,
                    Mode = System.Windows.Data.BindingMode.OneWay
                };
                System.Windows.Data.BindingOperations.SetBinding(instance, DeclarationScope.ResolutionProperty, docCodeBinding);
            }
            else
            {
                throw new Exception("eG44_.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        public G44 DataSource { get { return (G44)GetValue(DataSourceProperty); } set { SetValue(DataSourceProperty, value); } }
        /// <summary>
        /// Focused grid row cast to G44_Data. It is null when no row is focused, and the cast
        /// throws if the grid holds rows of another type.
        /// </summary>
        private G44_Data RowData => (G44_Data)this.grid.GetFocusedRow();

        /// <summary>
        /// Closes this layer through the LayerManager stored in Tag, passing this control's ZIndex,
        /// then clears LastLayerTypeName. Tag must hold a LayerManager, or the first call throws a
        /// NullReferenceException.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(System.Windows.Controls.Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        /// <summary>
        /// A new row is bound to the same owner as the list and initialised before it is added. It
        /// is then focused, and keyboard focus moves to DefaultElement.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            G44_Data temp = new G44_Data(DataSource.MainObject);
            temp.Init();
            DataSource.List.Add(temp);

            this.view.FocusedRow = temp;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), DefaultElement);
        }

        /// <summary>
        /// Removes the focused row after confirmation and keeps the grid from ever being empty.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            G44_Data temp = this.grid.GetFocusedRow() as G44_Data;
            if (temp == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult mbResult = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!",
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (mbResult == MessageBoxResult.Yes)
            {
                // The index is read before removal so that the neighbouring row can be found
                // afterwards.
                int ind = DataSource.List.IndexOf(temp);

                DataSource.List.Remove(temp);
                if (DataSource.List.Count > 0)
                    this.view.FocusedRow = ind > 0 ? DataSource.List[ind - 1] : DataSource.List[0];

                // Deleting the only row leaves a fresh empty row created for the same owner, so
                // the grid is never left without a row.
                if (DataSource.List.Count == 0)
                {
                    DataSource.List.Add(new G44_Data(DataSource.MainObject));
                    this.view.FocusedRow = DataSource.List[0];
                }
            }
        }

        private void linkDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            this.OpenDocumentCode();
        }

        /// <summary>
        /// Opens dictionary 33 for the declaration date and passes the focused row to its Exec;
        /// with no focused row, nothing opens.
        /// </summary>
        private void OpenDocumentCode()
        {
            if (this.view.FocusedRow is not null && this.view.FocusedRow != null)
            {
                DateTime date = GTDService.GetDocumentDate(this.DataSource);

                BrokerDataClasses.AppData.Dictionarys.GetDictionary(33, date).Exec(this.view.FocusedRow);
            }
        }

        /// <summary>
        /// Every link handler follows the same pattern. The dictionary version is chosen by
        /// GTDService.GetDocumentDate, so the codes offered are those valid on the declaration
        /// date, and the focused row is handed to Exec.
        /// </summary>
        private void linkCustomsCode_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow is not null)
            {
                DateTime date = GTDService.GetDocumentDate(this.DataSource);

                BrokerDataClasses.AppData.Dictionarys.GetDictionary(14, 570, date).Exec(this.view.FocusedRow);
            }
        }

        private void linkCustomsPaymentModeCodeType_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow is not null)
            {
                DateTime date = GTDService.GetDocumentDate(this.DataSource);

                BrokerDataClasses.AppData.Dictionarys.GetDictionary(35, date).Exec(this.view.FocusedRow);
            }
        }

        private void linkSpecialSimplifiedCode_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow is not null)
            {
                DateTime date = GTDService.GetDocumentDate(this.DataSource);

                BrokerDataClasses.AppData.Dictionarys.GetDictionary(36, date).Exec(this.view.FocusedRow);
            }
        }

        private void linkCountryCode_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow is not null)
            {
                DateTime date = GTDService.GetDocumentDate(this.DataSource);

                BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, date).Exec(this.view.FocusedRow);
            }
        }

        /// <summary>
        /// Unlike the other link handlers, this dictionary is requested without a date.
        /// </summary>
        private void linkOrganizationLanguage_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow is not null)
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(26).Exec(this.view.FocusedRow);

        }

        /// <summary>
        /// Gives DateEdit controls declared directly in markup the same DateTime.MinValue null
        /// value as the shared column settings.
        /// </summary>
        private void ePrDocumentDate_Loaded(object sender, RoutedEventArgs e)
        {
            ((DateEdit)sender).NullValue = DateTime.MinValue;
        }

        /// <summary>
        /// Row handles follow the displayed order, so numbering stays 1, 2, 3 after the user sorts.
        /// For example, the row at list index 5 shown first has handle 0 and gets number 1.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = this.grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }

        }
        #endregion

        /// <summary>
        /// A focused row is required only as a precondition. After confirmation, every row is
        /// removed, and one empty row for the same owner is added and focused.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {

            G44_Data temp = this.grid.GetFocusedRow() as G44_Data;
            if (temp == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult mbResult = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!",
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (mbResult == MessageBoxResult.Yes)
            {
                DataSource.List.Clear();
                DataSource.List.Add(new G44_Data(DataSource.MainObject));

                this.view.FocusedRow = DataSource.List[0];

            }
        }

        /// <summary>
        /// Fills rows from an Excel file. For a GTDGoody inside a GTD, the dialog first fills a
        /// scratch list, and IsAllGoodys decides whether that list goes to every main goody or only
        /// to this one. For any other owner, the dialog writes straight into DataSource.List.
        /// </summary>
        private void bImport_Click(object sender, RoutedEventArgs e)
        {

            if (DataSource.MainObject is BrokerDataClasses.GTDGoody && DataSource.MainObject.MainObject is BrokerDataClasses.GTD)
            {
                BindingList<G44_Data> tmplist = new BindingList<G44_Data>();
                bool? res = ExcelImportDlg.ShowExcelImportDialog(tmplist, DataSource, null, true);

                if (res == true)
                {
                    if (ExcelImportDlg.IsAllGoodys)
                    {
                        List<GTDGoody> goodys = (DataSource.MainObject.MainObject as GTD).Goodys;
                        foreach (GTDGoody goody in goodys)
                        {
                            goody.g44.BeginLoad();
                            try
                            {
                                // IsClear replaces all rows. Otherwise, only placeholder rows with
                                // no name, no number and a start date of DateTime.MinValue are
                                // dropped, and the imported rows are appended after the rows that
                                // remain.
                                if (ExcelImportDlg.IsClear)
                                    goody.g44.List.Clear();
                                else
                                    goody.g44.List.Where(s => string.IsNullOrEmpty(s.DocumentName) && string.IsNullOrEmpty(s.DocumentNum) && s.DocumentStartDate == DateTime.MinValue).ToList().ForEach(s => goody.g44.List.Remove(s));

                                foreach (var item in tmplist)
                                {
                                    // Each goody gets its own copies, owned by that goody.
                                    // BeginLoad and EndLoad bracket the changes, with EndLoad in
                                    // finally so that a failing import still ends loading.
                                    G44_Data temp = new G44_Data(goody);
                                    temp.Assign(item);
                                    goody.g44.List.Add(temp);
                                }
                            }
                            finally
                            {
                                goody.g44.EndLoad();
                            }
                            // Rates are requested per goody after EndLoad. TryCalcNDSRates itself
                            // skips goods that are not loaded or whose g41 has no name.
                            this.TryCalcNDSRates(goody);
                        }
                    }
                    else
                    {
                        DataSource.BeginLoad();

                        try
                        {
                            if (ExcelImportDlg.IsClear)
                                DataSource.List.Clear();
                            else
                                DataSource.List.Where(s => string.IsNullOrEmpty(s.DocumentName) && string.IsNullOrEmpty(s.DocumentNum) && s.DocumentStartDate == DateTime.MinValue).ToList().ForEach(s => DataSource.List.Remove(s));

                            // In this branch, the imported objects themselves are added to the
                            // list, not copies.
                            for (int i = 0; i < tmplist.Count; i++)
                            {
                                DataSource.List.Add(tmplist[i]);
                            }


                        }
                        finally
                        {
                            DataSource.EndLoad();
                        }
                    }
                    // Raised once, after either branch has finished.
                    DataSource.DoPropertyChanged("g44");
                }
            }
            else
            {
                // For other owners, the dialog edits DataSource.List in place, and rates are
                // requested only when the dialog returns true.
                bool? res = ExcelImportDlg.ShowExcelImportDialog(DataSource.List, DataSource, null, false);
                if (res == true)
                {
                    DataSource.DoPropertyChanged("g44");
                    this.TryCalcNDSRates(DataSource.MainObject);

                }
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // The reordering itself is done by G44.SortByCode.
            DataSource.SortByCode();
        }

        private void OpenNR()
        {

        }

        private void bNR_Click(object sender, RoutedEventArgs e)
        {


        }

        /// <summary>
        /// Blank rows are removed before SyncG44 runs. Rates are requested only for a GTDGoody that
        /// does not use the G40 rate and whose set of document codes differs from the one stored
        /// when the data was bound.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.DataSource.RemoveBlankRow();
            DataSource.SyncG44();

            if (DataSource.MainObject is GTDGoody gdy && !gdy.ShouldUseG40NdsRate() && this.HasDocCodesChanged())
            {
                this.TryCalcNDSRates(DataSource.MainObject);
            }
        }

        /// <summary>
        /// Requests NDS rates for a goody only when CanRecalculateNds passes and the parent GTD has
        /// AutoCalcG47 set. Without UI interaction, the rates are requested directly. With UI, the
        /// request runs inside LayerManager.SuppressAutoOpen, and when Tag holds no LayerManager
        /// the user is told to recalculate by hand instead.
        /// </summary>
        private void TryCalcNDSRates(object obj)
        {
            GTDGoody goody = obj as GTDGoody;
            if (!CanRecalculateNds(goody))
                return;

            GTD gtd = goody.MainObject as GTD;
            if (gtd == null || !gtd.AutoCalcG47)
                return;

            if (!UIService.CanInteract)
            {
                goody.GetNDSRates(true);
                return;
            }

            var layerManager = this.Tag as LayerManager;
            if (layerManager != null)
            {
                using (layerManager.SuppressAutoOpen())
                {
                    goody.GetNDSRates(true);
                }
            }
            else
            {
                MessageBox.Show("Не удалось выполнить перезапрос ставок НДС. Пожалуйста, выполните пересчёт вручную");
            }
        }

        /// <summary>
        /// A goody qualifies only when it and its GTD are both loaded, its g41 has a non-null Name,
        /// and it is still in the GTD's Goodys or ListGoodys. A goody removed from both lists is
        /// refused even though it still points to the GTD.
        /// </summary>
        private static bool CanRecalculateNds(GTDGoody goody)
        {
            if (goody == null || !goody.IsLoaded)
                return false;

            GTD gtd = goody.MainObject as GTD;
            if (gtd == null || !gtd.IsLoaded)
                return false;

            if (goody.g41?.Name == null)
                return false;

            bool inMainList = gtd.Goodys != null && gtd.Goodys.Contains(goody);
            bool inSupplementList = gtd.ListGoodys != null && gtd.ListGoodys.Contains(goody);

            return inMainList || inSupplementList;
        }

        /// <summary>
        /// Compares the signatures and then stores the new one, so repeated calls differ: a second
        /// call with no edits in between returns false.
        /// </summary>
        private bool HasDocCodesChanged()
        {
            string signature = GetDocCodesSignature(this.DataSource);
            bool changed = !string.Equals(this._docCodesSignature, signature, StringComparison.Ordinal);
            this._docCodesSignature = signature;
            return changed;
        }

        /// <summary>
        /// Joins the sorted, trimmed, non-blank codes with "|" and keeps duplicates. Rows [" B",
        /// "A", null, "A"] give "A|A|B", so row order never matters but the number of repeats does.
        /// </summary>
        private static string GetDocCodesSignature(G44 data)
        {
            if (data?.List == null)
                return string.Empty;

            var codes = data.List
                .Select(d => d?.DocumentCode)
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Select(c => c.Trim())
                .OrderBy(c => c, StringComparer.Ordinal);

            return string.Join("|", codes);
        }

        /// <summary>
        /// Returns the trimmed, non-blank, distinct codes in order of first appearance, without
        /// sorting; rows ["B", " A", "B"] give ["B", "A"]. These arrays feed both the signature
        /// overload below and NdsRatesContext.GetRatesSignature.
        /// </summary>
        private static string[] GetDocCodes(G44 data)
        {
            if (data?.List == null)
                return Array.Empty<string>();
            return data.List
                .Select(d => d?.DocumentCode)
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Select(c => c.Trim())
                .Distinct(StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>
        /// Works like the G44 overload but drops duplicates: ["B", "A", "B"] gives "A|B". The copy
        /// and delete handlers compare only signatures made by this overload with each other, so
        /// the two forms are never mixed.
        /// </summary>
        private static string GetDocCodesSignature(IEnumerable<string> documentCodes)
        {
            if (documentCodes == null)
                return string.Empty;

            var codes = documentCodes
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Select(c => c.Trim())
                .Distinct(StringComparer.Ordinal)
                .OrderBy(c => c, StringComparer.Ordinal);

            return string.Join("|", codes);
        }

        /// <summary>
        /// Returns false when the goody uses the G40 rate, has no g33 value, or has no reduced
        /// rates for that g33 on the calculation date. Otherwise it compares the rate signatures
        /// for the old and new code lists.
        /// </summary>
        private static bool ShouldRecalculateReducedNds(GTDGoody goody, DateTime calculateDate, string[] oldDocCodes, string[] newDocCodes, IDictionary<string, bool> reducedByTnved)
        {
            if (goody == null || reducedByTnved == null)
                return false;

            if (goody.ShouldUseG40NdsRate())
                return false;

            var tnved = goody.g33?.Trim();
            if (string.IsNullOrEmpty(tnved))
                return false;

            bool hasReducedRates;
            // reducedByTnved lives for one handler call, so HasRatesForTnved runs once per
            // distinct trimmed g33: ten goods with the same g33 cost a single lookup.
            if (!reducedByTnved.TryGetValue(tnved, out hasReducedRates))
            {
                hasReducedRates = NdsRatesContext.HasRatesForTnved(calculateDate, tnved);
                reducedByTnved[tnved] = hasReducedRates;
            }

            if (!hasReducedRates)
                return false;

            var oldSignature = NdsRatesContext.GetRatesSignature(calculateDate, tnved, oldDocCodes);
            var newSignature = NdsRatesContext.GetRatesSignature(calculateDate, tnved, newDocCodes);

            return !string.Equals(oldSignature, newSignature, StringComparison.Ordinal);
        }

        /// <summary>
        /// Swaps the focused row with the row above it; the top row stays where it is.
        /// </summary>
        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            G44_Data temp = this.grid.GetFocusedRow() as G44_Data;
            if (temp == null)
                return;

            int ind = DataSource.List.IndexOf(temp);

            if (ind > 0)
            {

                DataSource.List[ind] = DataSource.List[ind - 1];
                DataSource.List[ind - 1] = temp;

                // Focus is cleared and then set to the moved row, so FocusedRow receives an actual
                // change even though the same object was focused before the swap.
                this.view.FocusedRow = null;
                this.view.FocusedRow = DataSource.List[ind - 1];
            }

        }

        /// <summary>
        /// Mirrors bUp_Click; the bottom row stays where it is.
        /// </summary>
        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            G44_Data temp = this.grid.GetFocusedRow() as G44_Data;
            if (temp == null)
                return;

            int ind = DataSource.List.IndexOf(temp);

            if (ind < DataSource.List.Count - 1)
            {

                DataSource.List[ind] = DataSource.List[ind + 1];
                DataSource.List[ind + 1] = temp;

                this.view.FocusedRow = null;
                this.view.FocusedRow = DataSource.List[ind + 1];
            }

        }

        /// <summary>
        /// Blocks a single non-digit character. Input that arrives as a longer text composition is
        /// not checked here.
        /// </summary>
        private void eTIRPageNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text.Length == 1)
            {
                char value = e.Text[0];
                if (!char.IsDigit(value))
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Same filter as eTIRPageNumber_PreviewTextInput, used for the other numeric fields.
        /// </summary>
        private void eNumericField_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text.Length == 1)
            {
                char value = e.Text[0];
                if (!char.IsDigit(value))
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Копировать документ в буфер
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itemCopy_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.SelectedRows != null)
            {
                List<object> list = new List<object>();
                foreach (object item in this.view.SelectedRows)
                {
                    // Each selected row is copied into a new G44_Data with no owner, so the buffer
                    // never holds the grid's own row objects.
                    G44_Data temp = new G44_Data(null);
                    temp.Assign(item);
                    list.Add(temp);
                }

                // The new list replaces whatever the buffer held before; itemPaste_Click and
                // menu_Loaded read it.
                BrokerDataClasses.AppData.Buffer = list;
            }
        }
        /// <summary>
        /// Копирование в док. наименование
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itemCopy_all_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.SelectedRows == null && !(DataSource.MainObject is BrokerDataClasses.GTDGoody) || !(DataSource.MainObject.MainObject is BrokerDataClasses.GTD))
                return;

            MessageBoxResult res = MessageBox.Show("Копировать выбранные документы  на все дополнительные наименования (включая списочные товары)?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes)
                return;

            // Selected rows are copied to every main goody and every list goody of the GTD, except
            // the goody being edited, which is matched by ID.
            var list = this.view.SelectedRows.ToList();
            GTD gtd = DataSource.MainObject.MainObject as GTD;
            // Rate checks run only when AutoCalcG47 is on, and only in the main goods loop; the
            // list goods loop below copies without them.
            bool shouldCheckReducedNds = gtd?.AutoCalcG47 == true;
            Dictionary<string, bool> reducedByTnved = null;
            if (shouldCheckReducedNds)
            {
                reducedByTnved = new Dictionary<string, bool>(StringComparer.Ordinal);
            }

            (DataSource.MainObject.MainObject as GTD).Goodys.ToList().ForEach(s =>
            {
                // The code list is captured before BeginLoad so that the state after the copy can
                // be compared with it.
                string[] oldDocCodes = null;
                string oldDocCodesSignature = null;
                if (shouldCheckReducedNds)
                {
                    oldDocCodes = GetDocCodes(s.g44);
                    oldDocCodesSignature = GetDocCodesSignature(oldDocCodes);
                }

                s.g44.BeginLoad();
                try
                {
                    foreach (var item in list.Where(obj => obj != null && obj is G44_Data))
                    {
                        if (s.ID != (DataSource.MainObject as GTDGoody)?.ID) // Пропустить себя
                        {
                            // Each target gets its own row, owned by that goody. IsLoaded is
                            // lowered while Assign copies the fields and raised again afterwards.
                            G44_Data newdata = new G44_Data(s);

                            newdata.IsLoaded = false;

                            newdata.Assign(item); //полностью копируем

                            newdata.IsLoaded = true;

                            // Unless IsCopyFullyEqualDocumentsToOtherGoodys is set, a row is
                            // skipped when the target already has one with the same code, number
                            // and date. Copying code X, number 5, date D to a goody that already
                            // has X/5/D adds nothing to it.
                            if (AppData.Properties.G44Property.IsCopyFullyEqualDocumentsToOtherGoodys || !s.g44.List.Any(d => (d.DocumentCode == newdata.DocumentCode && d.DocumentNum == newdata.DocumentNum && d.DocumentDate == newdata.DocumentDate)))
                                s.g44.List.Add(newdata);
                        }
                    }

                }
                finally
                {
                    s.g44.EndLoad();
                }
                if (shouldCheckReducedNds)
                {
                    var newDocCodes = GetDocCodes(s.g44);
                    var newDocCodesSignature = GetDocCodesSignature(newDocCodes);
                    // The cheap signature comparison runs first, so the rate lookups in
                    // ShouldRecalculateReducedNds are skipped for goods whose code set did not
                    // change, for example when every copied row was a duplicate.
                    if (!string.Equals(oldDocCodesSignature, newDocCodesSignature, StringComparison.Ordinal) &&
                        ShouldRecalculateReducedNds(s, gtd.DateCalculate, oldDocCodes, newDocCodes, reducedByTnved))
                    {
                        this.TryCalcNDSRates(s);
                    }
                }
            });

            (DataSource.MainObject.MainObject as GTD).ListGoodys.ToList().ForEach(s =>
            {
                // List goods get the same copies and the same duplicate rule, with no rate check.
                s.g44.BeginLoad();
                try
                {
                    foreach (var item in list.Where(obj => obj != null && obj is G44_Data))
                    {
                        if (s.ID != (DataSource.MainObject as GTDGoody)?.ID) // Пропустить себя
                        {
                            G44_Data newdata = new G44_Data(s);

                            newdata.IsLoaded = false;

                            newdata.Assign(item); //полностью копируем

                            newdata.IsLoaded = true;

                            if (AppData.Properties.G44Property.IsCopyFullyEqualDocumentsToOtherGoodys || !s.g44.List.Any(d => (d.DocumentCode == newdata.DocumentCode && d.DocumentNum == newdata.DocumentNum && d.DocumentDate == newdata.DocumentDate)))
                                s.g44.List.Add(newdata);
                        }
                    }
                }
                finally
                {
                    s.g44.EndLoad();
                }
            });
        }
        /// <summary>
        /// Вставить погруженные из буфера документы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itemPaste_Click(object sender, RoutedEventArgs e)
        {
            // IsLoaded stays lowered for the whole paste, followed by one ReCalcStringValue and
            // one rate request. Buffer entries that are not G44_Data are skipped, and each pasted
            // row is a new object owned by this list's owner, so the buffer can be pasted again.
            this.DataSource.IsLoaded = false;
            IList<object> list = AppData.Buffer as IList<object>;

            if (list != null)
                foreach (var item in list)
                {
                    if (item != null && item is G44_Data)
                    {
                        G44_Data temp = new G44_Data(DataSource.MainObject);
                        temp.Assign(item);
                        DataSource.List.Add(temp);
                    }
                }
            this.DataSource.IsLoaded = true;
            this.DataSource.ReCalcStringValue();
            // TryCalcNDSRates returns at once for owners that are not GTDGoody.
            this.TryCalcNDSRates(DataSource.MainObject);
        }
        /// <summary>
        /// Удалить документы из  док. наименования
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void delItemsAlll_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.SelectedRows == null && !(DataSource.MainObject is BrokerDataClasses.GTDGoody) || !(DataSource.MainObject.MainObject is BrokerDataClasses.GTD))
                return;

            MessageBoxResult res = MessageBox.Show("Удалить выбранные документы со всех дополнительных наименований?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes)
                return;
            // From every main and list goody of the GTD, including the goody being edited, this
            // removes each row whose code, number and date match a selected row.
            var list = this.view.SelectedRows.ToList();
            GTD gtd = DataSource.MainObject.MainObject as GTD;
            bool shouldCheckReducedNds = gtd?.AutoCalcG47 == true;
            Dictionary<string, bool> reducedByTnved = null;
            // mainGoodys marks which goods get the before/after rate check; list goods are cleaned
            // without it.
            HashSet<GTDGoody> mainGoodys = null;
            if (shouldCheckReducedNds)
            {
                reducedByTnved = new Dictionary<string, bool>(StringComparer.Ordinal);
                mainGoodys = new HashSet<GTDGoody>(gtd.Goodys);
            }

            var tmpList = new List<GTDGoody>();
            var goodys = gtd.Goodys;
            if (goodys != null)
                tmpList.AddRange(goodys);
            var listGoodys = gtd.ListGoodys;
            if (listGoodys != null)
                tmpList.AddRange(listGoodys);

            tmpList.ForEach(s =>
            {
                string[] oldDocCodes = null;
                string oldDocCodesSignature = null;
                bool isMainGoody = mainGoodys != null && mainGoodys.Contains(s);
                if (shouldCheckReducedNds && isMainGoody)
                {
                    oldDocCodes = GetDocCodes(s.g44);
                    oldDocCodesSignature = GetDocCodesSignature(oldDocCodes);
                }

                s.g44.BeginLoad();
                try
                {
                    foreach (var item in list.Where(obj => obj != null && obj is G44_Data))
                    {
                        // The copy is used only for its code, number and date in the match below.
                        G44_Data data = new G44_Data(DataSource.MainObject);
                        data.Assign(item); //полностью копируем

                        // ToList takes a snapshot first, so rows can be removed from the same list
                        // that is being searched.
                        foreach (G44_Data tdata in s.g44.List.Where(d => d.DocumentCode == data.DocumentCode && d.DocumentNum == data.DocumentNum && d.DocumentDate == data.DocumentDate).ToList())
                        {
                            s.g44.List.Remove(tdata);
                        }

                    }
                }
                finally
                {
                    s.g44.EndLoad();
                }
                if (shouldCheckReducedNds && isMainGoody)
                {
                    var newDocCodes = GetDocCodes(s.g44);
                    var newDocCodesSignature = GetDocCodesSignature(newDocCodes);
                    if (!string.Equals(oldDocCodesSignature, newDocCodesSignature, StringComparison.Ordinal) &&
                        ShouldRecalculateReducedNds(s, gtd.DateCalculate, oldDocCodes, newDocCodes, reducedByTnved))
                    {
                        this.TryCalcNDSRates(s);
                    }
                }
            });

        }

        private void menu_Loaded(object sender, RoutedEventArgs e)
        {
            // Paste is enabled whenever the buffer holds anything, whether or not it contains
            // G44_Data rows.
            this.itemPaste.IsEnabled = BrokerDataClasses.AppData.Buffer != null;
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // Opens the instructions for the "g44" section of the current data.
            Helper.OpenInstruction(DataSource, "g44");
        }

        /// <summary>
        /// LoadConfig runs first because it collapses expDocument; for the listed codes, that
        /// section is then expanded again. A null value is treated as an empty code.
        /// </summary>
        private void ePresentedDocumentModeCode_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            string newValue = e.NewValue as string;
            if (newValue == null)
                newValue = "";
            this.LoadConfig(newValue);
            string[] codes = new[] { "10011", "10012", "10013", "10014", "10015", "10017", "10018", "10041", "10042" };
            if (codes.Contains(newValue))
                this.expDocument.IsExpanded = true;
        }

        /// <summary>
        /// Set for the whole of LoadConfig and cleared in its finally block, even when the query
        /// fails.
        /// </summary>
        public bool IsLoadingConfig;

        /// <summary>
        /// Restyles the editors for one document code. All styles and the three expanders are
        /// reset, expMDP opens for code "02024", and then each DesignForms row with code "-" or
        /// with the given code is applied by SetStyleControl.
        /// </summary>
        public void LoadConfig(string code)
        {
            this.IsLoadingConfig = true;
            try
            {
                foreach (var item in fControls)
                {
                    if (item is FrameworkElement)
                        ((FrameworkElement)item).Style = null;
                }

                this.expMDP.IsExpanded = code == "02024";
                this.expDocument.IsExpanded = false;
                this.expProcess.IsExpanded = false;

                // The command uses AppData.Connection as it is, so ExecuteReader throws unless
                // that connection is already open. The code is passed as a parameter rather than
                // built into the SQL text.
                SqlCommand Cmd = new SqlCommand();
                Cmd.Connection = AppData.Connection;
                // Rows with code "-" apply to every document code, and rows for the given code add
                // to them; a component listed under both is simply styled twice.
                Cmd.CommandText = @"select [component],[code] from [DesignForms] where [code]='-'
union all
select [component],[code] from [DesignForms] where [code]=@code";
                Cmd.Parameters.AddWithValue("@code", code);

                using (SqlDataReader Rdr = Cmd.ExecuteReader())
                {
                    while (Rdr.Read())
                    {
                        if ((string)Rdr["code"] == "-" || (string)Rdr["code"] == code)
                            SetStyleControl((string)Rdr["component"]);
                    }
                }
            }
            finally
            {
                this.IsLoadingConfig = false;
            }
        }

        /// <summary>
        /// Handles one DesignForms component name. The three expander names open their section; any
        /// other name grays the matching editors in fControls.
        /// </summary>
        private void SetStyleControl(string componentName)
        {
            if (componentName == "expMDP")
            {
                this.expMDP.IsExpanded = true;
                return;
            }
            else if (componentName == "expProcess")
            {
                this.expProcess.IsExpanded = true;
                return;
            }
            else if (componentName == "expDocument")
            {
                this.expDocument.IsExpanded = true;
                return;
            }

            string nameControl = componentName;
            string nameParentControl = "";
            // A name of the form "outer.inner" grays the editor named inner only when that editor
            // or one of its logical parents is named outer. A name without a dot grays every
            // collected editor with that name, and with any other count of dots the whole string
            // is matched against control names.
            string[] names = componentName.Split('.');
            if (names != null && names.Length == 2)
            {
                nameControl = names[1];
                nameParentControl = names[0];
            }
            foreach (var item in fControls)
            {
                if (item is FrameworkElement)
                {
                    FrameworkElement control = (FrameworkElement)item;
                    if (control.Name == nameControl)
                    {
                        if (nameParentControl == "")
                            control.Style = styleGTDTextEditGray;
                        else
                        {
                            // The walk follows FrameworkElement.Parent, the logical parent, and
                            // stops at the first parent that is not a FrameworkElement.
                            for (FrameworkElement fe = control; fe != null; fe = fe.Parent as FrameworkElement)
                            {
                                if (fe.Name == nameParentControl)
                                {
                                    control.Style = styleGTDTextEditGray;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void EPresentedDocumentModeCode_OnLostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void itemCopyonetoall_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.SelectedRows == null && !(DataSource.MainObject is BrokerDataClasses.GTDGoody))
                return;

            // Copies the selected rows to the list goods whose TotalGoodyID equals this goody's
            // ID. The parent may be a GTD or a KTS2; any other parent throws before anything is
            // asked or copied.
            BrokerDataClasses.GTDGoody tharg = DataSource.MainObject as BrokerDataClasses.GTDGoody;
            if (tharg == null)
                return;

            BrokerDataClasses.GTD gtds = tharg.MainObject as GTD;
            List<BrokerDataClasses.GTDGoody> goodys;
            if (gtds == null)
            {
                if (tharg.MainObject is BrokerDataClasses.KTS.KTS2 == false)
                    throw new Exception("Не удалось скопировать. EG44_.itemCopyonetoall_Click()");
                goodys = ((BrokerDataClasses.KTS.KTS2)tharg.MainObject).ListGoodys.Cast<BrokerDataClasses.GTDGoody>().ToList();
            }
            else
                goodys = (tharg.MainObject as GTD).ListGoodys.ToList();


            MessageBoxResult res = MessageBox.Show("Копировать выбранные документы  на списочные товары?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (res != MessageBoxResult.Yes)
                return;

            var list0 = this.view.SelectedRows.ToList();


            var list = goodys.Where(s => s.TotalGoodyID == tharg.ID);//с тем же ид товара
            foreach (BrokerDataClasses.GTDGoody item in list)
            {
                if (item != null && item.g44 != null)
                {
                    // Here a row counts as already present only when its code, number, name and
                    // date all match, and IsCopyFullyEqualDocumentsToOtherGoodys is not consulted.
                    // Rows are added without BeginLoad or EndLoad and without a rate request.
                    list0.Cast<G44_Data>().Where(s1 => !item.g44.List.Any(d => d.DocumentCode == s1.DocumentCode && d.DocumentNum == s1.DocumentNum && d.DocumentName == s1.DocumentName && d.DocumentDate == s1.DocumentDate)).ToList().ForEach(s1 =>
                    {
                        G44_Data temp = new G44_Data(item);
                        temp.Assign(s1);
                        item.g44.List.Add(temp);
                    });
                }
            }

        }

        private void ETemporaryImportCode_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace or Delete clears the selection outright; the key is not marked handled.
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                (sender as ComboBoxEdit).EditValue = null;
            }
        }

        private void delItemsAllfromListGoodys_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.SelectedRows == null && !(DataSource.MainObject is GTDGoody) || !(DataSource.MainObject.MainObject is GTD))
                return;

            // Only a total goody can use this command; for any other goody the handler returns
            // without a message.
            var gdy = DataSource.MainObject as GTDGoody;
            if (gdy == null || !gdy.IsTotalGoody)
                return;

            MessageBoxResult res = MessageBox.Show("Удалить выбранные документы с товаров списка?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes)
                return;
            // Rows are first removed from this goody's list goods, and then from the goody itself.
            var list = this.view.SelectedRows.ToList();
            var remlist = new List<G44_Data>();

            (DataSource.MainObject.MainObject as GTD).ListGoodys.Where(s => s.TotalGoodyID == gdy.ID).ToList().ForEach(s =>
            {
                s.g44.BeginLoad();
                try
                {
                    foreach (var item in list.Where(obj => obj != null && obj is G44_Data))
                    {
                        G44_Data data = new G44_Data(DataSource.MainObject);
                        data.Assign(item); //полностью копируем

                        foreach (G44_Data tdata in s.g44.List.Where(d => d.DocumentCode == data.DocumentCode && d.DocumentNum == data.DocumentNum && d.DocumentDate == data.DocumentDate).ToList())
                        {
                            s.g44.List.Remove(tdata);
                        }
                        // remlist gets one copy per selected row for each matching list goody.
                        // With no matching list goods it stays empty, and the goody's own rows are
                        // kept.
                        remlist.Add(data);
                    }
                }
                finally
                {
                    s.g44.EndLoad();
                }
            });

            // Repeated entries do no harm: once the matching rows are gone, a later pass with the
            // same code, number and date finds nothing to remove.
            foreach (var item in remlist.Distinct())
            {
                G44_Data data = new G44_Data(DataSource.MainObject);
                data.Assign(item); //полностью копируем

                foreach (G44_Data tdata in gdy.g44.List.Where(d => d.DocumentCode == data.DocumentCode && d.DocumentNum == data.DocumentNum && d.DocumentDate == data.DocumentDate).ToList())
                {
                    gdy.g44.List.Remove(tdata);
                }

            }
            remlist.Clear();
        }

        /// <summary>
        /// Codes checked by Grid_OnItemsSourceChanged; if any row carries one of them, expDocument
        /// is expanded when the grid gets its rows.
        /// </summary>
        private readonly string[] _diapozonCodov = { "10011", "10012", "10013", "10014", "10015", "10016", "10017", "10018", "10019", "10020" };
        /// <summary>
        /// Set in DataSourceChanged and refreshed by HasDocCodesChanged.
        /// </summary>
        private string _docCodesSignature = string.Empty;

        private void Grid_OnItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            // The cast throws unless ItemsSource is a BindingList<G44_Data>; a null source gives
            // null and is skipped.
            var Codes = (BindingList<G44_Data>)this.grid.ItemsSource;

            if (Codes != null && Codes.Any(s => _diapozonCodov.Contains(s.DocumentCode)))
            {
                this.expDocument.IsExpanded = true;
            }
        }

        private void itemCopyonetoSelectabled_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.SelectedRows == null && !(DataSource.MainObject is GTDGoody) || !(DataSource.MainObject.MainObject is GTD))
                return;

            // Asks for goody numbers, then copies the selected rows to those main goods and, for
            // any total goods among them, to their list goods.
            var dlg = new CopyG44_selectGoodys_simple_win();
            dlg.ShowDialog();
            if (dlg.DialogResult != true)
                return;

            List<int> goody_nums = new List<int>();

            if (string.IsNullOrEmpty(dlg.Box_gnums.Text))
                return;

            // Spaces are removed and the text is split on commas; each part is either a number or
            // a range. "1, 3-5, 8" gives 1, 3, 4, 5, 8, and "5-3" is swapped to 3-5. Parts that do
            // not parse, such as "a" or "7-", are ignored, and for "1-2-3" only the first two
            // numbers count.
            string[] nums = dlg.Box_gnums.Text.Replace(" ", "").Split(',');

            if (!nums.Any())
                return;

            foreach (string item in nums)
            {
                if (item.Contains("-"))
                {
                    string[] d = item.Split('-');
                    if (d.Length > 1)
                    {
                        if (int.TryParse(d[0], out var fr) && int.TryParse(d[1], out var to))
                        {
                            if (fr > to)
                            {
                                int tmp = to;
                                to = fr;
                                fr = tmp;
                            }

                            for (int i = fr; i <= to; i++)
                            {
                                goody_nums.Add(i);
                            }
                        }
                    }
                }
                else
                {
                    if (int.TryParse(item, out var id))
                        goody_nums.Add(id);
                }
            }

  

            if (goody_nums.Any())
            {
                var _max = ((DataSource.MainObject.MainObject as BrokerDataClasses.GTD).Goodys).Count;

                // Numbers above the count of main goods are dropped, duplicates are removed and
                // the rest is sorted; with 10 goods, "8-12" keeps 8, 9 and 10. The goody being
                // edited is then removed, so rows are never copied onto themselves.
                goody_nums = goody_nums.Where(s => s <= _max).Distinct().OrderBy(s => s).ToList();
                goody_nums.Remove(((BrokerDataClasses.GTDGoody)DataSource.MainObject).GoodyNum);
            }

            if (!goody_nums.Any())
                return;


            var list = this.view.SelectedRows.ToList();
            GTD gtd = DataSource.MainObject.MainObject as GTD;
            bool shouldCheckReducedNds = gtd?.AutoCalcG47 == true;
            Dictionary<string, bool> reducedByTnved = null;
            if (shouldCheckReducedNds)
            {
                reducedByTnved = new Dictionary<string, bool>(StringComparer.Ordinal);
            }

            (DataSource.MainObject.MainObject as GTD).Goodys.ToList().ForEach(s =>
            {

                // Target goods are matched on GoodyNum, not on their position in the list.
                if (!goody_nums.Contains(s.GoodyNum))
                    return;

                string[] oldDocCodes = null;
                string oldDocCodesSignature = null;
                if (shouldCheckReducedNds)
                {
                    oldDocCodes = GetDocCodes(s.g44);
                    oldDocCodesSignature = GetDocCodesSignature(oldDocCodes);
                }

                s.g44.BeginLoad();
                try
                {
                    foreach (var item in list.Where(obj => obj != null && obj is G44_Data))
                    {
                        G44_Data newdata = new G44_Data(DataSource.MainObject);

                        newdata.IsLoaded = false;

                        newdata.Assign(item); //полностью копируем

                        newdata.IsLoaded = true;

                        // Same duplicate rule as in the copy-to-all handler: a matching code,
                        // number and date skips the row unless the setting allows full duplicates.
                        if (AppData.Properties.G44Property.IsCopyFullyEqualDocumentsToOtherGoodys || !s.g44.List.Any(d => (d.DocumentCode == newdata.DocumentCode && d.DocumentNum == newdata.DocumentNum && d.DocumentDate == newdata.DocumentDate)))
                            s.g44.List.Add(newdata);
                    }

                    // For a total goody, its list goods (TotalGoodyID equal to its ID) receive the
                    // same rows inside the outer BeginLoad/EndLoad, each bracketed by its own
                    // BeginLoad/EndLoad; they get no rate check.
                    if (s.IsTotalGoody)
                    {
                        (DataSource.MainObject.MainObject as GTD).ListGoodys.Where(d => d.TotalGoodyID == s.ID).ForEach(l =>
                        {
                            l.g44.BeginLoad();
                            try
                            {
                                foreach (var item in list.Where(obj => obj != null && obj is G44_Data))
                                {
                                    G44_Data newdata = new G44_Data(DataSource.MainObject);

                                    newdata.IsLoaded = false;

                                    newdata.Assign(item); //полностью копируем

                                    newdata.IsLoaded = true;

                                    if (AppData.Properties.G44Property.IsCopyFullyEqualDocumentsToOtherGoodys || !l.g44.List.Any(d => (d.DocumentCode == newdata.DocumentCode && d.DocumentNum == newdata.DocumentNum && d.DocumentDate == newdata.DocumentDate)))
                                        l.g44.List.Add(newdata);
                                }
                            }
                            finally
                            {
                                l.g44.EndLoad();
                            }
                        });
                    }
                }
                finally
                {
                    s.g44.EndLoad();
                }
                // Only the chosen main goody's own code list is compared. Its rates are requested
                // only when both the code set and the resulting rate signature have changed.
                if (shouldCheckReducedNds)
                {
                    var newDocCodes = GetDocCodes(s.g44);
                    var newDocCodesSignature = GetDocCodesSignature(newDocCodes);
                    if (!string.Equals(oldDocCodesSignature, newDocCodesSignature, StringComparison.Ordinal) &&
                        ShouldRecalculateReducedNds(s, gtd.DateCalculate, oldDocCodes, newDocCodes, reducedByTnved))
                    {
                        this.TryCalcNDSRates(s);
                    }
                }
            });
        }
    }
}
