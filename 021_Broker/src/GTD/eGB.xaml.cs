/*
 * A WPF user control for editing a GB payment list: a DevExpress grid shows the GBItem rows of
 * DataSource.List, and a second DataGrid shows the Details of the focused row. Setting DataSource
 * does the wiring. It fills the grid, focuses the last row, binds the auto-calculation check box
 * to the GTD, and builds the Vat5PercentGoods text. The button handlers then add, delete and
 * reorder rows and details in place and move the focus or selection with the item. Because of
 * this, DataSource must be set before any of them runs. Dictionary lookups are opened with the
 * document date from GTDService.GetDocumentDate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses;
using CommonControl;
using DevExpress.Xpf.Editors;
using Sector.Core;

namespace Broker.GTD
{
    public partial class eGB : UserControl
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// every assignment of DataSource, including one from a XAML binding, goes through the type
        /// checks there.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Re-entrancy guard for dataGridDetails_CellEditEnding: the row-level CommitEdit it calls
        /// raises CellEditEnding again, and this flag makes that nested call do nothing.
        /// </summary>
        private bool isManualEditCommit;

        /// <summary>
        /// Registers both dependency properties. Vat5PercentGoodsProperty is declared near the
        /// bottom of the class but is assigned here, and it defaults to null until a DataSource
        /// sets it.
        /// </summary>
        static eGB()
        {
            Vat5PercentGoodsProperty = DependencyProperty.Register(
                "Vat5PercentGoods",
                typeof(string),
                typeof(eGB),
                new PropertyMetadata(null));
            var meta = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource",typeof(GB),typeof(eGB), meta);
        }

        public UIElement DefaultElement => ePaymentCode;

        public eGB()
        {
            InitializeComponent();

            // Hides the last column of the details grid when the flag is false, so it relies on
            // that column staying last in the XAML column order.
            if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
            {
                dataGridDetails.Columns[dataGridDetails.Columns.Count - 1].Visibility = Visibility.Collapsed;
            }
        }

        public GB DataSource
        {
            get { return (GB)this.GetValue(DataSourceProperty); }
            set { this.SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Accepts only a GB instance and throws for null or for any other type. For a GB, it
        /// subscribes to its PropertyChanged and makes its List the grid's ItemsSource. The check
        /// box and the Vat5PercentGoods text are set one way when MainObject is a GTD and another
        /// way otherwise.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new Exception("eGB.DataSource не может быть null.");
            }
            else if (e.NewValue is GB)
            {
                eGB thisClass = (eGB)sender;
                GB newQueryHouse = (GB)e.NewValue;
                newQueryHouse.PropertyChanged += thisClass.data_PropertyChanged;
                thisClass.grid.ItemsSource = newQueryHouse.List;
                // An empty list leaves no row focused, so handlers that read the focused row
                // simply return until a row is added.
                if (newQueryHouse.List.Count > 0)
                {
                    thisClass.view.FocusedRow = newQueryHouse.List[newQueryHouse.List.Count - 1];
                }
                if (newQueryHouse.MainObject is BrokerDataClasses.GTD)
                {
                    // TwoWay mode lets ticking the check box write AutoCalcGB back to the GTD, not
                    // just display it.
                    Binding b = new Binding("AutoCalcGB");
                    b.Source = (BrokerDataClasses.GTD)newQueryHouse.MainObject;
                    b.Mode = BindingMode.TwoWay;
                    thisClass.cbAuto.SetBinding(ToggleButton.IsCheckedProperty, b);
                    thisClass.cbAuto.IsEnabled = true;
                    var gtd = (BrokerDataClasses.GTD)newQueryHouse.MainObject;
                    // Collects the numbers of goods that have at least one g47 payment with type
                    // ВозвратНДС and rate 5. For example, goods 7, 2 and 3 qualifying gives the
                    // sorted list 2, 3, 7, which FormatNumberRanges turns into the display text.
                    var groups = gtd.Goodys.Where(g => g.g47.List.Any(x => x.PaymentType == PaymentType.ВозвратНДС && x.Rate == 5)).Select(g => g.GoodyNum).OrderBy(n => n).ToList();
                    thisClass.Vat5PercentGoods = CopyGraphWindow.FormatNumberRanges(groups);
                }
                else
                {
                    // With a non-GTD main object the text is emptied, so bCopyVat5_Click has
                    // nothing to copy.
                    thisClass.cbAuto.IsEnabled = false;
                    thisClass.Vat5PercentGoods = "";
                }
            }
            else
            {
                throw new Exception("eGB.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void HiglightValidPayment()
        {
        }

        /// <summary>
        /// On Enter, the sender's binding is refreshed first so the typed value reaches the source
        /// before focus moves to the next element. The key is then marked handled.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens dictionary 35 for the focused row, dated by the document, then returns focus to
        /// ePaymentCode.
        /// </summary>
        private void linkCodePayment_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                DateTime date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
                AppData.Dictionarys.GetDictionary(35, new object[] { date }).Exec(view.FocusedRow, null);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ePaymentCode);
            }
        }

        /// <summary>
        /// The new item is built against the same MainObject as the list, then focused so the user
        /// can type its payment code at once.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            var item = new GBItem(DataSource.MainObject);
            DataSource.List.Add(item);
            view.FocusedRow = item;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ePaymentCode);
        }

        /// <summary>
        /// Deletes only the focused GBItem, after a Yes confirmation, then refocuses the last
        /// remaining row if there is one.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            var item = grid.GetFocusedRow() as GBItem;
            if (item == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                var res = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    DataSource.List.Remove(item);
                    if (DataSource.List.Count > 0)
                    {
                        view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
                    }
                }
            }
        }

        /// <summary>
        /// Hands this control's Z index to the LayerManager stored in Tag so it can return from
        /// this layer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// After confirmation the list is cleared and one fresh GBItem is added, so "delete all"
        /// leaves a single blank row rather than an empty grid.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var item = grid.GetFocusedRow() as GBItem;
            if (DataSource.List.Count > 0)
            {
                var res = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.List.Add(new GBItem(DataSource.MainObject));
                    view.FocusedRow = DataSource.List[0];
                }
            }
        }

        /// <summary>
        /// Numbers rows by their row handle, not their list index, so "NumRow" follows the
        /// displayed order. A list item shown in the first grid position gets handle 0 and displays
        /// 1.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        /// <summary>
        /// Swaps the focused item with the one above it in DataSource.List. An item at index 2 ends
        /// at index 1, and the item at index 1 moves to 2. The first row does not move.
        /// </summary>
        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            GBItem item = grid.GetFocusedRow() as GBItem;
            if (item == null)
            {
                return;
            }

            int index = DataSource.List.IndexOf(item);
            if (index > 0)
            {
                // After the swap the same item reference sits at index - 1, so the focused row is
                // cleared before it is reassigned to make the view find the row's new position.
                DataSource.List[index] = DataSource.List[index - 1];
                DataSource.List[index - 1] = item;

                view.FocusedRow = null; // FocusedRow всегда на месте в ссылке, переключаем
                view.FocusedRow = DataSource.List[index - 1];
            }
        }

        /// <summary>
        /// Mirror of bUp_Click that swaps with the next item. The last row stays where it is.
        /// </summary>
        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            GBItem item = grid.GetFocusedRow() as GBItem;
            if (item == null)
            {
                return;
            }

            int index = DataSource.List.IndexOf(item);
            if (index < DataSource.List.Count - 1)
            {
                DataSource.List[index] = DataSource.List[index + 1];
                DataSource.List[index + 1] = item;

                view.FocusedRow = null; // FocusedRow всегда на месте в ссылке, переключаем
                view.FocusedRow = DataSource.List[index + 1];
            }
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(this.DataSource, "gB");
        }

        /// <summary>
        /// Moves the selected detail one place up within the focused row's Details, then selects
        /// its new index so the selection follows the moved detail.
        /// </summary>
        private void bUpDetail_Click(object sender, RoutedEventArgs e)
        {
            var item = grid.GetFocusedRow() as GBItem;
            if (item == null)
            {
                return;
            }

            var detail = dataGridDetails.SelectedItem as GBItem;
            if (detail == null)
            {
                return;
            }

            int index = item.Details.IndexOf(detail);
            if (index > 0)
            {
                item.Details[index] = item.Details[index - 1];
                item.Details[index - 1] = detail;
                // Called after both writes so the details grid shows the swapped pair before
                // SelectedIndex changes.
                item.Details.ResetBindings();

                dataGridDetails.SelectedIndex = index - 1;
            }
        }

        /// <summary>
        /// Mirror of bUpDetail_Click that moves the detail down. The last detail stays put.
        /// </summary>
        private void bDownDetail_Click(object sender, RoutedEventArgs e)
        {
            var item = grid.GetFocusedRow() as GBItem;
            if (item == null)
            {
                return;
            }

            var detail = dataGridDetails.SelectedItem as GBItem;
            if (detail == null)
            {
                return;
            }

            int index = item.Details.IndexOf(detail);
            if (index < item.Details.Count - 1)
            {
                item.Details[index] = item.Details[index + 1];
                item.Details[index + 1] = detail;
                item.Details.ResetBindings();

                dataGridDetails.SelectedIndex = index + 1;
            }
        }

        /// <summary>
        /// Adds a detail to the focused row. When MainObject is a GTD, the detail is prefilled with
        /// BIN/ITN data from one declarant, and the GB_BinFromGrafa setting picks which one. "2",
        /// "8" and "9" choose g2, g8 and g9, and any other value falls back to g14.
        /// </summary>
        private void bAddDetail_Click(object sender, RoutedEventArgs e)
        {
            var item = grid.GetFocusedRow() as GBItem;
            if (item == null)
            {
                return;
            }

            var detail = new GBItem(DataSource.MainObject);
            var g = DataSource.MainObject as BrokerDataClasses.GTD;
            if (g != null)
            {
                Declarant d;
                switch (AppData.Properties.GBProperty.GB_BinFromGrafa)
                {
                    case "2":
                        d = g.g2;
                        break;
                    case "8":
                        d = g.g8;
                        break;
                    case "9":
                        d = g.g9;
                        break;
                    default:
                        d = g.g14;
                        break;
                }

                // Fields are assigned between IsLoaded = false and IsLoaded = true, the same
                // bracketing OpenBIN uses when it copies these fields.
                detail.IsLoaded = false;
                // IsBIN and IsIIN are always set as opposites, from whether the declarant is an
                // organization.
                detail.IsBIN = d.IsOrganization;
                detail.IsIIN = !d.IsOrganization;
                detail.BIN = d.BIN;
                detail.ITN.Assign(d.ITN);
                detail.IsLoaded = true;
            }

            item.Details.Add(detail);

            dataGridDetails.SelectedItem = detail;
        }

        /// <summary>
        /// Refuses to remove the only detail, so each row keeps at least one. After a confirmed
        /// delete, the last remaining detail is selected.
        /// </summary>
        private void bDeleteDetail_Click(object sender, RoutedEventArgs e)
        {
            var item = grid.GetFocusedRow() as GBItem;
            if (item == null)
            {
                return;
            }
            if (item.Details.Count == 1)
            {
                MessageBox.Show("Невозможно удалить последнюю запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            var detail = dataGridDetails.SelectedItem as GBItem;
            if (detail == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            var res = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                item.Details.Remove(detail);
                if (item.Details.Count > 0)
                {
                    dataGridDetails.SelectedIndex = item.Details.Count - 1;
                }
            }
        }

        /// <summary>
        /// Makes a cleared date editor produce DateTime.MinValue as its empty value.
        /// </summary>
        private void DateEdit_Loaded(object sender, RoutedEventArgs e)
        {
            var edit = sender as DateEdit;
            if (edit != null)
            {
                edit.NullValue = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Opens dictionary 8 for the selected detail, dated by the document. The double-click
        /// handler below does the same.
        /// </summary>
        private void ButtonEdit_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            var item = dataGridDetails.SelectedItem as GBItem;
            if (item != null)
            {
                var date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
                AppData.Dictionarys.GetDictionary(8, new object[] { date }).Exec(item, null);
            }
        }

        private void ButtonEdit_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = dataGridDetails.SelectedItem as GBItem;
            if (item != null)
            {
                var date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
                AppData.Dictionarys.GetDictionary(8, new object[] { date }).Exec(item, null);
            }
        }

        /// <summary>
        /// Every cell edit that ends also commits its whole row, so changes reach the bound GBItem
        /// without the user leaving the row.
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

        private void ButtonEdit_DefaultButtonClick_1(object sender, RoutedEventArgs e)
        {
            OpenBIN();
        }
        private void ButtonEdit_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Edits a copy of the selected detail in a GBBINWindow. Only a true dialog result copies
        /// BIN, ITN and the two flags back and recalculates the string values of the detail and of
        /// DataSource. A cancelled dialog leaves the detail unchanged.
        /// </summary>
        private void OpenBIN()
        {
            var gbitem = dataGridDetails.SelectedItem as GBItem;
            if (gbitem != null)
            {
                var gb = new GBItem(DataSource.MainObject);

                gb.IsLoaded = false;
                gb.BIN = gbitem.BIN;
                gb.ITN.Assign(gbitem.ITN);
                gb.IsBIN = gbitem.IsBIN;
                gb.IsIIN = gbitem.IsIIN;
                gb.IsLoaded = true;

                var window = new GBBINWindow(gb);
                var lm = this.Tag as LayerManager;
                if (lm != null)
                {
                    window.Owner = lm.Owner;
                }
                // Places the dialog 20 units right of and below groupBox1's canvas position,
                // converted to screen coordinates. With groupBox1 at Left 100 and Top 50, the
                // point (120, 70) relative to this control is used.
                var pnt = this.PointToScreen(new Point((int)Canvas.GetLeft(groupBox1) + 20, (int)Canvas.GetTop(groupBox1) + 20));
                window.Left = pnt.X;
                window.Top = pnt.Y;

                if (window.ShowDialog() == true)
                {
                    gbitem.IsLoaded = false;
                    gbitem.BIN = gb.BIN;
                    gbitem.IsLoaded = true;
                    gbitem.ITN.Assign(gb.ITN);
                    gbitem.IsBIN = gb.IsBIN;
                    gbitem.IsIIN = gb.IsIIN;
                    gbitem.ReCalcStringValue();
                    DataSource.ReCalcStringValue();
                }
            }
        }

        /// <summary>
        /// Rejects input whose last character is not a digit, so only numeric typing reaches the
        /// editor.
        /// </summary>
        private void ButtonEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Char.IsDigit(e.Text, e.Text.Length - 1))
                e.Handled = true;
        }

        /// <summary>
        /// Starts editing on mouse-up, so one click on a detail cell opens its editor.
        /// </summary>
        private void dataGridDetails_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.dataGridDetails.BeginEdit();
        }

        /// <summary>
        /// The numeric editor takes keyboard focus as soon as it loads.
        /// </summary>
        private void NumericEdit_Loaded(object sender, RoutedEventArgs e)
        {
            var edit = sender as NumericEdit;
            edit.Focus();
        }

        /// <summary>
        /// Amount columns are reformatted by FormatGroupedAmount only when GB_razdelitel is on and
        /// the value is a decimal. Currency codes get their display text from DisplayCurrencyCode
        /// when they are strings. All other cells keep the grid's default text.
        /// </summary>
        private void Grid_OnCustomColumnDisplayText(object sender, DevExpress.Xpf.Grid.CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName == "PaymentAmount" || e.Column.FieldName == "SumDT")
            {
                if (AppData.Properties.GBProperty.GB_razdelitel)
                {
                    decimal value;
                    if(e.Value is decimal)
                    {
                        value = (decimal)e.Value;
                        e.DisplayText = BrokerDataClasses.Property.GBProperty.FormatGroupedAmount(value);
                    }
                }
            }

            if (e.Column.FieldName == "PaymentCurrencyCode")
            {
                var strValue = e.Value as string;
                if (strValue != null)
                {
                    e.DisplayText = AppData.Properties.GBProperty.DisplayCurrencyCode(strValue);
                }
            }
        }


        /// <summary>
        /// Holds the text built in DataSourceChanged: empty for a non-GTD main object, and null
        /// before any DataSource is set.
        /// </summary>
        public string Vat5PercentGoods
        {
            get { return (string)GetValue(Vat5PercentGoodsProperty); }
            set { SetValue(Vat5PercentGoodsProperty, value); }
        }

        public static readonly DependencyProperty Vat5PercentGoodsProperty;

        /// <summary>
        /// Copies the text only when it is non-empty, so an empty result never overwrites the
        /// clipboard.
        /// </summary>
        private void bCopyVat5_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Vat5PercentGoods))
            {
                Clipboard.SetText(Vat5PercentGoods);
            }
        }

    }
}
