/*
 * Edits a GBKDTKTS object: setting DataSource binds the return amount, return currency and auto
 * flag fields and fills the main grid from ResultList. Button handlers then change that object's
 * List, its ResultList order and the Details collection of the focused row, which feeds the lower
 * detail grid. The code and identity fields of rows are picked through AppData dictionaries opened
 * for the document date, or through a GBBINWindow dialog. No handler checks DataSource for null,
 * so DataSource has to be set before the buttons are used.
 */
using DevExpress.Xpf.Grid;

namespace Broker.KDTKTS
{
    using KDTKTS = BrokerDataClasses.KDTKTS.KDTKTS;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using BrokerDataClasses;
    using BrokerDataClasses.KDTKTS;
    using BrokerDataClasses.Service;
    using static BrokerDataClasses.AppData;
    using Sector.Core;
    using Broker.GTD;

    public partial class eGB : UserControl
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its callback, so every
        /// new value rebinds the control.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        static eGB()
        {
            PropertyMetadata md = new PropertyMetadata(DataSourceChanged);
            eGB.DataSourceProperty = DependencyProperty.Register("DataSource", typeof(GBKDTKTS), typeof(eGB), md);
        }

        public GBKDTKTS DataSource
        {
            get {
                return (GBKDTKTS)GetValue(eGB.DataSourceProperty);
            }
            set {
                SetValue(eGB.DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Element that gets focus first when the control is shown.
        /// </summary>
        public UIElement DefaultElement
        {
            get {
                return ePaymentCode;
            }
        }

        public eGB()
        {
            this.InitializeComponent();

            // Without the flag, the last column of the detail grid is hidden, so this depends on
            // the column order in the XAML.
            if (!BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
            {
                dataGridDetails.Columns[dataGridDetails.Columns.Count - 1].Visibility = Visibility.Collapsed;
            }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value is rejected, so the control always has an object to bind to.
            if (e.NewValue == null)
                throw new Exception("eGB.DataSource не может быть null.");

            eGB control = (eGB)sender;
            if (e.NewValue is GBKDTKTS)
            {
                GBKDTKTS currentObject = (GBKDTKTS)e.NewValue;

                // The three bindings are two-way, so edits in the editors are written straight
                // back to the data object. Note that the third binds to MainObject, not to the
                // GBKDTKTS itself.
                Binding binding = new Binding("ReturnAmount");
                binding.Source = currentObject;
                binding.Mode = BindingMode.TwoWay;
                control.eReturnAmount.SetBinding(CommonControl.NumericEdit.EditValueProperty, binding);

                binding = new Binding("ReturnCurrency");
                binding.Source = currentObject;
                binding.Mode = BindingMode.TwoWay;
                control.eReturnCurrency.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

                binding = new Binding("AutoCalcGB");
                binding.Source = currentObject.MainObject;
                binding.Mode = BindingMode.TwoWay;
                control.cbAuto.SetBinding(ToggleButton.IsCheckedProperty, binding);

                control.grid.ItemsSource = currentObject.ResultList;

                // Focus goes to the last entry of List, if there is one, so the newest row is
                // current after loading.
                if (currentObject.List.Count > 0)
                {
                    control.view.FocusedRow = currentObject.List[currentObject.List.Count - 1];
                }
            }
            else
            {
                throw new Exception("eGB.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter pushes the sender's pending value to its source before focus moves on. This
            // lets Enter work like Tab, and marking the event handled stops anything further up
            // from acting on the same key.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Broker.Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens dictionary 35 for the focused row, using the document's date. It then puts focus
        /// back on ePaymentCode, because the dictionary window has taken it.
        /// </summary>
        private void linkCodePayment_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow != null)
            {
                DateTime docDate = GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(35, docDate).Exec(this.view.FocusedRow, null);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ePaymentCode);
            }
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row is tied to the same MainObject as the rest and becomes the focused row.
            GBItemKDTKTS newitem = new GBItemKDTKTS(DataSource.MainObject);
            DataSource.List.Add(newitem);
            this.view.FocusedRow = newitem;
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // The focused row is removed only if it is a GBItemKDTKTS and the user confirms.
            // Afterwards focus moves to the last remaining entry of List.
            GBItemKDTKTS selectedItem = this.grid.GetFocusedRow() as GBItemKDTKTS;

            if (selectedItem == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult result = MessageBox.Show(
                "Вы действительно хотите удалить выбранную запись?",
                "Внимание!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                DataSource.List.Remove(selectedItem);

                if (DataSource.List.Count > 0)
                {
                    this.view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
                }
            }
        }

        /// <summary>
        /// Returns to the previous layer through the LayerManager kept in Tag, passing this
        /// control's Z index.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            GBItemKDTKTS selectedItem = this.grid.GetFocusedRow() as GBItemKDTKTS;

            // With an empty List, nothing is asked and nothing changes. Otherwise, after
            // confirmation, the list is left with exactly one new blank row rather than empty, and
            // that row gets focus.
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show(
                    "Вы действительно хотите удалить все записи?",
                    "Внимание!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.List.Add(new GBItemKDTKTS(DataSource.MainObject));
                    this.view.FocusedRow = DataSource.List[0];
                }
            }
        }

        /// <summary>
        /// Fills the unbound NumRow column with a 1-based number. It takes the row handle for the
        /// list index and adds one, so the row with handle 0 shows 1 and the row with handle 4
        /// shows 5.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = this.grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        private void Grid_OnCustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        { 
            // Only the display text changes: the cell keeps the raw code as its value, and a value
            // that is not a string keeps its default text.
            if (e.Column.FieldName == "PaymentCurrencyCode")
            {
                string code = e.Value as string;
                if (code != null)
                {
                    e.DisplayText = BrokerDataClasses.AppData.Properties.GBProperty.DisplayCurrencyCode(code);
                }
            }
        }

        /// <summary>
        /// Opens dictionary 8 for the focused main row, using the document date.
        /// </summary>
        private void link_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow != null)
            {
                DateTime docDate = GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(8, docDate).Exec(this.view.FocusedRow, null);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Adds a detail row under the focused main row and selects it. If no main row is focused,
        /// nothing happens.
        /// </summary>
        private void bAddDetail_Click(object sender, RoutedEventArgs e)
        {
            GBItem focusItem = this.grid.GetFocusedRow() as GBItem;
            if (focusItem == null)
            {
                return;
            }

            GBItemKDTKTS item = new GBItemKDTKTS(DataSource.MainObject);
            // The identity fields are filled in only when MainObject is a KDTKTS; for any other
            // main object the detail row is added blank.
            var gtd = DataSource.MainObject as KDTKTS;
            if (gtd != null)
            {
                Declarant declarant = gtd.g14;

                // g14 is the default source. The setting picks g2, g8 or g9 instead when it is
                // "2", "8" or "9"; any other value keeps g14.
                switch (BrokerDataClasses.AppData.Properties.GBProperty.GB_BinFromGrafa)
                {
                    case "2":
                        declarant = gtd.g2;
                        break;
                    case "8":
                        declarant = gtd.g8;
                        break;
                    case "9":
                        declarant = gtd.g9;
                        break;
                }

                item.PaymentModeCode = focusItem.PaymentModeCode;

                // IsLoaded is cleared while BIN, ITN and the two flags are assigned and set again
                // afterwards. OpenBIN assigns these fields the same way.
                item.IsLoaded = false;
                item.IsBIN = declarant.IsOrganization;
                item.IsIIN = !declarant.IsOrganization;
                item.BIN = declarant.BIN;
                item.ITN.Assign(declarant.ITN);
                item.IsLoaded = true;
            }

            focusItem.Details.Add(item);
            this.dataGridDetails.SelectedItem = item;
        }

        private void bDeleteDetail_Click(object sender, RoutedEventArgs e)
        {
            GBItem focusItem = this.grid.GetFocusedRow() as GBItem;
            if (focusItem == null)
            {
                return;
            }

            // A row's Details are never reduced below one entry through this button.
            if (focusItem.Details.Count == 1)
            {
                MessageBox.Show("Невозможно удалить последнюю запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            GBItemKDTKTS selectedItem = this.dataGridDetails.SelectedItem as GBItemKDTKTS;
            if (selectedItem == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult result = MessageBox.Show(
                "Вы действительно хотите удалить выбранную запись?",
                "Внимание!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                focusItem.Details.Remove(selectedItem);

                // The count was at least two before removal, so here it is at least one and the
                // last detail row gets selected.
                if (focusItem.Details.Count > 0)
                {
                    this.dataGridDetails.SelectedIndex = focusItem.Details.Count - 1;
                }
            }
        }

        private void bUpDetail_Click(object sender, RoutedEventArgs e)
        {
            GBItem focusItem = this.grid.GetFocusedRow() as GBItem;
            if (focusItem == null)
            {
                return;
            }
            GBItem selectedItem = this.dataGridDetails.SelectedItem as GBItem;
            if (selectedItem == null)
            {
                return;
            }

            // Swaps the selected detail with the one before it. At index 0, or when the item is
            // not found (-1), nothing moves.
            int index = focusItem.Details.IndexOf(selectedItem);

            if (index > 0)
            {
                focusItem.Details[index] = focusItem.Details[index - 1];
                focusItem.Details[index - 1] = selectedItem;

                // Listeners are refreshed after the two direct assignments, and the selection
                // follows the moved item.
                focusItem.Details.ResetBindings();
                this.dataGridDetails.SelectedIndex = index - 1;
            }
        }

        private void bDownDetail_Click(object sender, RoutedEventArgs e)
        {
            GBItem focusItem = this.grid.GetFocusedRow() as GBItem;
            if (focusItem == null)
            {
                return;
            }
            GBItem selectedItem = this.dataGridDetails.SelectedItem as GBItem;
            if (selectedItem == null)
            {
                return;
            }

            // Swaps the selected detail with the next one, so the last entry cannot move further
            // down.
            int index = focusItem.Details.IndexOf(selectedItem);

            if (index < focusItem.Details.Count - 1)
            {
                focusItem.Details[index] = focusItem.Details[index + 1];
                focusItem.Details[index + 1] = selectedItem;

                focusItem.Details.ResetBindings();
                this.dataGridDetails.SelectedIndex = index + 1;
            }
        }
        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            GBItem focusItem = this.grid.GetFocusedRow() as GBItem;
            if (focusItem == null)
            {
                return;
            }

            // Moves the focused row one place up in ResultList by swapping it with its neighbour.
            var index = DataSource.ResultList.IndexOf(focusItem);

            if (index > 0)
            {
                DataSource.ResultList[index] = DataSource.ResultList[index - 1];
                DataSource.ResultList[index - 1] = focusItem;
                // The focused object is the same one that is set again. Clearing focus first makes
                // the view see a real change and focus the row at its new place.
                this.view.FocusedRow = null;
                this.view.FocusedRow = DataSource.ResultList[index - 1];
            }

        }

        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            GBItem focusItem = this.grid.GetFocusedRow() as GBItem;
            if (focusItem == null)
            {
                return;
            }

            // Same swap as bUp_Click, in the other direction, and skipped for the last row.
            var index = DataSource.ResultList.IndexOf(focusItem);

            if (index < DataSource.ResultList.Count-1)
            {
                DataSource.ResultList[index] = DataSource.ResultList[index + 1];
                DataSource.ResultList[index + 1] = focusItem;
                this.view.FocusedRow = null;
                this.view.FocusedRow = DataSource.ResultList[index + 1];
            }

        }

        /// <summary>
        /// Opens the instruction for this DataSource under the key "gB".
        /// </summary>
        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(DataSource, "gB");
        }

        /// <summary>
        /// The button and a double click on the editor both open dictionary 8 for the selected
        /// detail row, using the document date.
        /// </summary>
        private void ButtonEdit_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            GBItem focusItem = this.dataGridDetails.SelectedItem as GBItem;
            if (focusItem != null)
            {
                DateTime docDate = GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(8, docDate).Exec(focusItem, null);
            }
        }

        private void ButtonEdit_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GBItem focusItem = this.dataGridDetails.SelectedItem as GBItem;
            if (focusItem != null)
            {
                DateTime docDate = GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(8, docDate).Exec(focusItem, null);
            }
        }

        /// <summary>
        /// Set while this handler's own CommitEdit runs. CommitEdit raises CellEditEnding again,
        /// and the flag keeps that nested call from committing a second time.
        /// </summary>
        private bool isManualEditCommit = false;

        private void dataGridDetails_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Ending a single cell edit commits the whole row, so each cell change reaches the
            // bound item at once.
            if (!isManualEditCommit)
            {
                isManualEditCommit = true;
                DataGrid dataGridDetails = (DataGrid)sender;
                dataGridDetails.CommitEdit(DataGridEditingUnit.Row, true);
                isManualEditCommit = false;
            }
        }

        private void dataGridDetails_CurrentCellChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The editor treats DateTime.MinValue as its null value, so an unset date shows as empty
        /// instead of as a date.
        /// </summary>
        private void DateEdit_Loaded(object sender, RoutedEventArgs e)
        {
            var dateEdit = sender as DevExpress.Xpf.Editors.DateEdit;
            if (dateEdit != null)
            {
                dateEdit.NullValue = DateTime.MinValue;
            }
        }

        private void ButtonEdit_DefaultButtonClick_1(object sender, RoutedEventArgs e)
        {
            OpenBIN();
        }

        /// <summary>
        /// Edits the selected detail's identity fields through GBBINWindow, working on a copy in a
        /// separate GBItem. The real item changes only when the dialog returns true; a cancel
        /// leaves it as it was.
        /// </summary>
        private void OpenBIN()
        {
            var item = this.dataGridDetails.SelectedItem as GBItem;
            if (item != null)
            {
                GBItem dummyItem = new GBItem(DataSource.MainObject);

                dummyItem.IsLoaded = false;
                dummyItem.BIN = item.BIN;
                dummyItem.ITN.Assign(item.ITN);
                dummyItem.IsBIN = item.IsBIN;
                dummyItem.IsIIN = item.IsIIN;
                dummyItem.IsLoaded = true;

                // The dialog belongs to the LayerManager's owner window when there is one, and it
                // opens 20 units right of and below groupBox1's canvas position, converted to
                // screen coordinates.
                GBBINWindow bin = new GBBINWindow(dummyItem);
                LayerManager lm = this.Tag as LayerManager;
                if (lm != null)
                {
                    bin.Owner = lm.Owner;
                }
                System.Windows.Point wpoint = this.PointToScreen(new Point((int)(Canvas.GetLeft(this.groupBox1)) + 20, (int)(Canvas.GetTop(this.groupBox1)) + 20));
                bin.Left = wpoint.X;
                bin.Top = wpoint.Y;

                if (bin.ShowDialog() == true)
                {
                    // After the copy-back, the string values of the item and of DataSource are
                    // recalculated, so text built from these fields shows the new values.
                    item.IsLoaded = false;
                    item.BIN = dummyItem.BIN;
                    item.IsLoaded = true;

                    item.ITN.Assign(dummyItem.ITN);
                    item.IsBIN = dummyItem.IsBIN;
                    item.IsIIN = dummyItem.IsIIN;
                    item.ReCalcStringValue();
                    DataSource.ReCalcStringValue();
                }
            }
        }

        #region dataGridItems
        /// <summary>
        /// A click on the detail grid starts editing the current cell, so one click is enough to
        /// edit.
        /// </summary>
        private void dataGridDetails_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.dataGridDetails.BeginEdit();
        }

        /// <summary>
        /// A numeric editor takes focus as soon as it loads, so typing goes straight into the cell
        /// being edited.
        /// </summary>
        private void NumericEdit_Loaded(object sender, RoutedEventArgs e)
        {
            ((CommonControl.NumericEdit)sender).Focus();
        }

        /// <summary>
        /// A minus sign typed alone is swallowed, so a negative sign cannot be typed into these
        /// editors. Text that arrives in one piece, such as a paste, is longer than one character
        /// and is not blocked here.
        /// </summary>
        private void NumericEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text.Length == 1 && e.Text[0] == '-')
            {
                e.Handled = true;
            }
        }
        #endregion
    }
}
