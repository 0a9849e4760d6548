/*
 * Edits a GBPGC object in a WPF user control with two grids: an upper DevExpress grid bound to
 * ResultList and a lower DataGrid of Details entries for the focused upper row. Assigning
 * DataSource builds two-way bindings to the return amount, the return currency and MainObject's
 * auto-calculation flag, then gives ResultList to the upper grid. The button handlers add, delete
 * and reorder rows, and each moves focus or selection to a row that still exists. Adding and
 * deleting work on List, while moving rows up and down works on ResultList. Reference lookups open
 * numbered dictionaries dated by the document date, and the BIN dialog edits a copy that is
 * written back only when the dialog is accepted.
 */
using System;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;

namespace  Broker.PGC
{
    public partial class eGB : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Returns the payment code editor as the element a host can focus first.
        /// </summary>
        public UIElement DefaultElement
        {
            get { return ePaymentCode; }
        }

        // The DependencyProperty as the backing store for DataSource.
        public static readonly DependencyProperty DataSourceProperty =
        DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.PaymentGuaranteeCalculation.GBPGC), typeof(eGB),
        new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));
        /// <summary>
        /// Setting this runs DataSourceChanged, which rebuilds every binding and the grid source
        /// from the new object.
        /// </summary>
        public BrokerDataClasses.PaymentGuaranteeCalculation.GBPGC DataSource
        {
            get { return (BrokerDataClasses.PaymentGuaranteeCalculation.GBPGC)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Throws on null and on any type other than GBPGC, so the control never holds a DataSource
        /// it cannot bind. Each call replaces the earlier bindings, because SetBinding on the same
        /// property overrides the binding already there.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new System.Exception("eGB.DataSource не может быть null.");
            }
            else
            {
                eGB gb = (eGB)sender;
                if (e.NewValue is BrokerDataClasses.PaymentGuaranteeCalculation.GBPGC)
                {
                    var o = (BrokerDataClasses.PaymentGuaranteeCalculation.GBPGC)e.NewValue;

                    {
                        // The Source is the new object itself and not the DataContext, so the
                        // binding follows DataSource even when the DataContext differs.
                        System.Windows.Data.Binding b = new System.Windows.Data.Binding("ReturnAmount")
                        {
                            Source = o,
                            Mode = System.Windows.Data.BindingMode.TwoWay,
                        };
                        gb.eReturnAmount.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);
                    }
                    {
                        System.Windows.Data.Binding b = new System.Windows.Data.Binding("ReturnCurrency")
                        {
                            Source = o,
                            Mode = System.Windows.Data.BindingMode.TwoWay,
                        };
                        gb.eReturnCurrency.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
                    }

                    // The checkbox binds to MainObject and not to the GBPGC, so toggling it
                    // changes the parent object's flag.
                    gb.cbAuto.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("AutoCalcGBBinding") { Source = o.MainObject, Mode = System.Windows.Data.BindingMode.TwoWay });

                    gb.grid.ItemsSource = o.ResultList;

                    // Focuses the last item of List when there is one. With 3 items, List[2] is
                    // focused. An empty list leaves focus unchanged.
                    if (o.List.Count > 0)
                    {
                        gb.view.FocusedRow = o.List[o.List.Count - 1];
                    }
                }
                else
                {
                    throw new System.Exception("eGB.DataSource не поддерживает тип данных \"" + (e.NewValue).GetType().FullName + "\"");
                }
            }
        }

        /// <summary>
        /// Guards dataGridDetails_CellEditEnding against re-entry, because CommitEdit raises
        /// CellEditEnding again.
        /// </summary>
        bool isManualEditCommit;
        public eGB()
        {
            InitializeComponent();

            // The last details column is hidden unless the transition-period flag is set, so its
            // values can't be edited outside that period.
            if (!BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
            {
                dataGridDetails.Columns[dataGridDetails.Columns.Count - 1].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// On Enter, pushes the sender's pending binding value to its source before moving focus to
        /// the next element. Without that order the value typed last could stay uncommitted. The
        /// key is marked handled only when an element has focus.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (Keyboard.FocusedElement != null)
                {
                    Utils.RefreshBinding(sender);
                    (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Opens dictionary 35 for the focused row, dated by the document date, then puts keyboard
        /// focus back on the payment code editor. It does nothing when no row is focused.
        /// </summary>
        private void linkCodePayment_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                var dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(35, dt).Exec(view.FocusedRow, null);
                System.Windows.Input.FocusManager.SetFocusedElement(
                     System.Windows.Input.FocusManager.GetFocusScope(this), this.ePaymentCode);
            }
        }


        /// <summary>
        /// The new item is built from MainObject, appended to List and focused at once so the user
        /// can edit it straight away.
        /// </summary>
        private void bAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GBItemPGC g = new GBItemPGC(DataSource.MainObject);
            (this.DataSource as BrokerDataClasses.PaymentGuaranteeCalculation.GBPGC).List.Add(g);
            view.FocusedRow = g;
        }

        /// <summary>
        /// With no focused row it only shows a warning. After a confirmed delete the last remaining
        /// item is focused. If the list became empty, focus is left alone.
        /// </summary>
        private void bDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var g = grid.GetFocusedRow() as GBItemPGC;
            if (g == null)
            {
                System.Windows.MessageBox.Show("Выберите запись для удаления!", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }

            System.Windows.MessageBoxResult mr = System.Windows.MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

            if (mr == System.Windows.MessageBoxResult.Yes)
            {
                (this.DataSource as BrokerDataClasses.PaymentGuaranteeCalculation.GBPGC).List.Remove(g);
                if ((this.DataSource as BrokerDataClasses.PaymentGuaranteeCalculation.GBPGC).List.Count > 0)
                {
                    view.FocusedRow = (this.DataSource as BrokerDataClasses.PaymentGuaranteeCalculation.GBPGC).List[(this.DataSource as BrokerDataClasses.PaymentGuaranteeCalculation.GBPGC).List.Count - 1];
                }
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        /// <summary>
        /// Asks only when List has items. After clearing, one fresh item is added and focused, so
        /// this path never leaves List empty.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var g = grid.GetFocusedRow() as GBItemPGC;
            var gb = DataSource;

            if (gb.List.Count > 0)
            {
                System.Windows.MessageBoxResult mr = System.Windows.MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                if (mr == System.Windows.MessageBoxResult.Yes)
                {
                    gb.List.Clear();
                    gb.List.Add(new GBItemPGC(DataSource.MainObject));
                    view.FocusedRow = gb.List[0];
                }
            }
        }

        /// <summary>
        /// Fills the unbound NumRow column with the row handle plus one, so the first displayed row
        /// shows 1 and the numbers follow the grid's display order, not list order.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow")
            {
                if (e.IsGetData)
                {
                    e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
                }
            }
        }

        /// <summary>
        /// Opens dictionary 8 for the focused upper-grid row, dated by the document date.
        /// </summary>
        private void link_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                var dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(8, dt).Exec(view.FocusedRow, null);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Adds a detail to the focused upper row, prefilled from a declarant picked by the
        /// GB_BinFromGrafa setting. "2", "8" and "9" pick g2, g8 and g9, and any other value picks
        /// g14. When MainObject is not a PGC, the detail is added without prefill. It does nothing
        /// without a focused GBItem.
        /// </summary>
        private void bAddDetail_Click(object sender, RoutedEventArgs e)
        {
            GBItem detailsRowId = grid.GetFocusedRow() as GBItem;
            if (detailsRowId == null)
            {
                return;
            }

            GBItemPGC gBItem = new GBItemPGC(DataSource.MainObject);
            BrokerDataClasses.PaymentGuaranteeCalculation.PGC o = this.DataSource.MainObject as BrokerDataClasses.PaymentGuaranteeCalculation.PGC;
            if (o != null)
            {
                Declarant declarant;
                switch (BrokerDataClasses.AppData.Properties.GBProperty.GB_BinFromGrafa)
                {
                    case "2":
                        {
                            declarant = o.g2;
                            break;
                        }
                    case "8":
                        {
                            declarant = o.g8;
                            break;
                        }
                    case "9":
                        {
                            declarant = o.g9;
                            break;
                        }
                    default:
                        {
                            declarant = o.g14;
                            break;
                        }
                }
                gBItem.PaymentModeCode = detailsRowId.PaymentModeCode;
                // The fields are assigned between IsLoaded false and IsLoaded true, the same
                // bracket OpenBIN uses for its copy.
                gBItem.IsLoaded = false;
                gBItem.IsBIN = declarant.IsOrganization;
                gBItem.IsIIN = !declarant.IsOrganization;
                gBItem.BIN = declarant.BIN;
                gBItem.ITN.Assign(declarant.ITN);
                gBItem.IsLoaded = true;
            }
            detailsRowId.Details.Add(gBItem);
            this.dataGridDetails.SelectedItem = gBItem;
        }

        /// <summary>
        /// Refuses to remove the only detail, so this button never empties Details. After a
        /// confirmed removal the last detail is selected.
        /// </summary>
        private void bDeleteDetail_Click(object sender, RoutedEventArgs e)
        {
            GBItem detailsRowId = grid.GetFocusedRow() as GBItem;
            if (detailsRowId == null)
            {
                return;
            }

            if (detailsRowId.Details.Count == 1)
            {
                System.Windows.MessageBox.Show("Невозможно удалить последнюю запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            GBItemPGC GdRow = dataGridDetails.SelectedItem as GBItemPGC;
            if (GdRow == null)
            {
                System.Windows.MessageBox.Show("Выберите запись для удаления!", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }

            System.Windows.MessageBoxResult mr = System.Windows.MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

            if (mr == System.Windows.MessageBoxResult.Yes)
            {
                detailsRowId.Details.Remove(GdRow);
                if (detailsRowId.Details.Count > 0)
                {
                    dataGridDetails.SelectedIndex = detailsRowId.Details.Count - 1;
                }
            }
        }

        /// <summary>
        /// Swaps the selected detail with the one above it. ResetBindings makes the DataGrid
        /// redraw, and the selection follows the moved item. For example, at index 2 it swaps with
        /// index 1, and index 1 becomes selected. The first item stays where it is.
        /// </summary>
        private void bUpDetail_Click(object sender, RoutedEventArgs e)
        {
            var detailsRowId = grid.GetFocusedRow() as GBItem;
            if (detailsRowId == null)
            {
                return;
            }
            var GdRow = dataGridDetails.SelectedItem as GBItem;
            if (GdRow == null)
            {
                return;
            }
            int i = detailsRowId.Details.IndexOf(GdRow);
            if (i > 0)
            {
                detailsRowId.Details[i] = detailsRowId.Details[i - 1];
                detailsRowId.Details[i - 1] = GdRow;
                detailsRowId.Details.ResetBindings();
                dataGridDetails.SelectedIndex = i - 1;
            }
        }

        /// <summary>
        /// Mirrors bUpDetail_Click downward. The last item is left in place because i must be below
        /// Count - 1.
        /// </summary>
        private void bDownDetail_Click(object sender, RoutedEventArgs e)
        {
            var detailsRowId = grid.GetFocusedRow() as GBItem;
            if (detailsRowId == null)
            {
                return;
            }
            var GdRow = dataGridDetails.SelectedItem as GBItem;
            if (GdRow == null)
            {
                return;
            }
            int i = detailsRowId.Details.IndexOf(GdRow);
            if (i < detailsRowId.Details.Count - 1)
            {
                detailsRowId.Details[i] = detailsRowId.Details[i + 1];
                detailsRowId.Details[i + 1] = GdRow;
                detailsRowId.Details.ResetBindings();
                dataGridDetails.SelectedIndex = i + 1;
            }
        }

        /// <summary>
        /// Swaps the focused row with the one above it in ResultList. Focus is cleared first
        /// because, after the swap, index i - 1 holds the same row object that was already focused.
        /// Reassigning it directly would not register as a change.
        /// </summary>
        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            var row = grid.GetFocusedRow() as BrokerDataClasses.GBItem;
            if (row == null)
            {
                return;
            }
            var i = DataSource.ResultList.IndexOf(row);
            if (i > 0)
            {
                DataSource.ResultList[i] = DataSource.ResultList[i - 1];
                DataSource.ResultList[i - 1] = row;
                view.FocusedRow = null;
                view.FocusedRow = DataSource.ResultList[i - 1];
            }
        }

        /// <summary>
        /// Mirrors bUp_Click downward. The last row stays put.
        /// </summary>
        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            var row = grid.GetFocusedRow() as BrokerDataClasses.GBItem;
            if (row == null)
            {
                return;
            }
            var i = DataSource.ResultList.IndexOf(row);
            if (i < DataSource.ResultList.Count - 1)
            {
                DataSource.ResultList[i] = DataSource.ResultList[i + 1];
                DataSource.ResultList[i + 1] = row;
                view.FocusedRow = null;
                view.FocusedRow = DataSource.ResultList[i + 1];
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
        /// Opens dictionary 8 for the selected detail. ButtonEdit_MouseDoubleClick repeats this for
        /// a double click.
        /// </summary>
        private void ButtonEdit_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.GBItem ITN = dataGridDetails.SelectedItem as BrokerDataClasses.GBItem;
            if (ITN != null)
            {
                var dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(8, dt).Exec(ITN, null);
            }
        }
        private void ButtonEdit_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            BrokerDataClasses.GBItem ITN = dataGridDetails.SelectedItem as BrokerDataClasses.GBItem;
            if (ITN != null)
            {
                var dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(8, dt).Exec(ITN, null);
            }
        }

        /// <summary>
        /// Commits the whole row whenever a cell edit ends, so edited values reach the detail item
        /// right away instead of when the row is left. The flag stops the nested CellEditEnding
        /// from committing again.
        /// </summary>
        private void dataGridDetails_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (!isManualEditCommit)
            {
                isManualEditCommit = true;
                DataGrid grid = (DataGrid)sender;
                grid.CommitEdit(DataGridEditingUnit.Row, true);
                isManualEditCommit = false;
            }
        }

        private void dataGridDetails_CurrentCellChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sets NullValue to DateTime.MinValue, so the date editor treats DateTime.MinValue as its
        /// null value.
        /// </summary>
        private void DateEdit_Loaded(object sender, RoutedEventArgs e)
        {
            DevExpress.Xpf.Editors.DateEdit de = sender as DevExpress.Xpf.Editors.DateEdit;
            if (de != null)
            {
                de.NullValue = DateTime.MinValue;
            }
        }

        private void ButtonEdit_DefaultButtonClick_1(object sender, RoutedEventArgs e)
        {
            OpenBIN();
        }

        /// <summary>
        /// Edits a copy of the selected detail in GBBINWindow, so a cancelled dialog leaves the row
        /// unchanged. The window is owned by the LayerManager's owner when Tag holds one, and it is
        /// placed 20 pixels in from groupBox1's canvas position, converted to screen coordinates.
        /// On OK the values are copied back and both the row and DataSource recalculate their
        /// string values.
        /// </summary>
        private void OpenBIN()
        {
            var ed = dataGridDetails.SelectedItem as GBItem;
            if (ed != null)
            {
                GBItem tmp = new GBItem(this.DataSource.MainObject);
                tmp.IsLoaded = false;
                tmp.BIN = ed.BIN;
                tmp.ITN.Assign(ed.ITN);
                tmp.IsBIN = ed.IsBIN;
                tmp.IsIIN = ed.IsIIN;
                tmp.IsLoaded = true;

                Broker.GTD.GBBINWindow win = new Broker.GTD.GBBINWindow(tmp);
                {
                    LayerManager layerManager = this.Tag as LayerManager;
                    if (layerManager != null)
                        win.Owner = layerManager.Owner;
                    System.Windows.Point p = this.PointToScreen(new Point((int)Canvas.GetLeft(groupBox1) + 20, (int)Canvas.GetTop(groupBox1) + 20));
                    win.Left = p.X;
                    win.Top = p.Y;
                }
                if (win.ShowDialog() == true)
                {
                    // Here IsLoaded is set back to true after BIN but before ITN and the flags,
                    // unlike the copy above, which restores it only after every field.
                    ed.IsLoaded = false;
                    ed.BIN = tmp.BIN;
                    ed.IsLoaded = true;
                    ed.ITN.Assign(tmp.ITN);
                    ed.IsBIN = tmp.IsBIN;
                    ed.IsIIN = tmp.IsIIN;
                    ed.ReCalcStringValue();
                    this.DataSource.ReCalcStringValue();
                }
            }
        }

        /// <summary>
        /// Starts editing the current cell on mouse-up.
        /// </summary>
        private void dataGridDetails_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dataGridDetails.BeginEdit();
        }

        /// <summary>
        /// Gives the numeric editor keyboard focus as soon as it loads.
        /// </summary>
        private void NumericEdit_Loaded(object sender, RoutedEventArgs e)
        {
            ((CommonControl.NumericEdit)sender).Focus();
        }

        /// <summary>
        /// Blocks a typed minus sign when it arrives as a single character, so negative values
        /// can't be entered by typing '-'. Input longer than one character is not blocked.
        /// </summary>
        private void NumericEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text.Length == 1 && e.Text[0] == '-')
            {
                e.Handled = true;
            }
        }
    }
}
