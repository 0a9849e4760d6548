/*
 * Drives a grid of G47 rows plus editors for the focused row. DataSourceChanged binds the return
 * fields, the auto-recalc checkbox and the grid to the new source. The button handlers add, delete
 * and reorder rows, fill the focused row from numbered reference dictionaries, and add rows
 * produced by the PeniCount dialog. The three tax-base handlers share private fields across
 * GotFocus, TextChanged and LostFocus, in that order, to decide whether a typed value switches the
 * row to manual mode. The converters at the end shade comparison cells and hide zero values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Sector.Core;
using BrokerDataClasses;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.Service;
using CommonControl;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Core;

using BrokerDataClasses.KDT;

namespace Broker.KDTKTS
{
    /// <summary>
    /// Interaction logic for eG47.xaml
    /// </summary>
    public partial class eG47 : UserControl
    {
        /// <summary>
        /// Every new non-null value runs DataSourceChanged, which rebinds the editors and the grid
        /// to it.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G47KDTKTS), typeof(eG47), new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));
        public G47KDTKTS DataSource
        {
            get { return (GetValue(DataSourceProperty) as G47KDTKTS); }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// Static, so one field is shared by all instances; it holds the control whose DataSource
        /// changed last, and only DataSourceChanged uses it.
        /// </summary>
        private static eG47 control;
        public eG47()
        {
            InitializeComponent();
            // DateTime.MinValue becomes the value this date editor treats as its empty value.
            eRateUseDate.NullValue = DateTime.MinValue;
        }

        /// <summary>
        /// Set in eTaxBase_TextChanged and cleared in eTaxBase_GotFocus and eTaxBase_LostFocus, so
        /// LostFocus acts only when the user typed during this focus.
        /// </summary>
        private bool _taxBaseUserEdited = false;
        /// <summary>
        /// Last text typed into the focused tax-base editor; LostFocus parses this instead of
        /// reading the editor again.
        /// </summary>
        private string _taxBaseTypedText = null;
        /// <summary>
        /// Manual tax base of the focused row when the editor got focus; used to skip unchanged
        /// input and to restore the value when the user declines.
        /// </summary>
        private decimal _taxBaseOriginalValue = 0;

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                // A null source is rejected outright, so the editors are never left bound to
                // nothing.
                throw new Exception("eG2i.DataSource не может быть null.");
            }
            control = (sender as eG47);
            if (e.NewValue is G47)
            {
                G47 item = (G47)e.NewValue;
                // The checkbox binds in the default mode to the document two MainObject levels
                // above the item, not to the item.
                Binding binding = new Binding("AutoCalcG47Binding");
                binding.Source = item.MainObject.MainObject as BrokerDataClasses.GTD;
                control.chkAutoRecalc.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, binding);


                binding = new Binding("ReturnCurrency");
                binding.Mode = BindingMode.TwoWay;
                binding.Source = item;
                control.eReturnCurrency.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("ReturnAmount");
                binding.Mode = BindingMode.TwoWay;
                binding.Source = item;
                control.eReturnAmount.SetBinding(CommonControl.NumericEdit.EditValueProperty, binding);

                // The grid shows ResultList, and bUp and bDown reorder that same list.
                control.grid.ItemsSource = (item as G47KDTKTS).ResultList;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            // The unbound column value is read from List by the row's source index.
            e.Value = ((G47)DataSource).List[e.ListSourceRowIndex];
        }

        private void buttonEdit2_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            // The dictionary date comes from the KDTKTS document's gA block, not from
            // GTDService.GetDocumentDate as in the other lookups.
            AppData.Dictionarys.GetDictionary(2,
                ((DataSource.MainObject.MainObject as BrokerDataClasses.KDTKTS.KDTKTS).gA.Date)).Exec(grid.GetFocusedRow(), null);
        }

        private void ePaymentModeCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            DateTime dateDoc = GTDService.GetDocumentDate(DataSource);
            // Exec fills the focused row and returns true on a choice; only then does focus move
            // on to the next editor.
            if (AppData.Dictionarys.GetDictionary(35, dateDoc).Exec(grid.GetFocusedRow(), null))
                eTaxBase1.Focus();
        }

        private void eCurrency_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            DateTime dateDoc = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(12, dateDoc).Exec(grid.GetFocusedRow(), null))
                eCount.Focus();
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row is tied to the same parent object as the source, then focused so its
            // editors show it at once.
            G47ItemKDTKTS item = new G47ItemKDTKTS(DataSource.MainObject);
            ((G47)DataSource).List.Add(item);
            view.FocusedRow = item;
            ePaymentModeCode.Focus();
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;

            if (DXMessageBox.Show("Вы уверенны что хотите удалить запись?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                G47ItemKDTKTS item = (G47ItemKDTKTS)grid.GetFocusedRow();
                // Scans PreviousList from the end and removes only the last entry whose
                // PaymentModeCode and ItemType both match the deleted row; other matching entries
                // stay.
                for (int i = DataSource.PreviousList.Count - 1; i >= 0; i--)
                {
                    if (DataSource.PreviousList[i].PaymentModeCode == item.PaymentModeCode && DataSource.PreviousList[i].ItemType == item.ItemType)
                    {
                        DataSource.PreviousList.RemoveAt(i);
                        break;
                    }
                }
                ((G47)DataSource).List.Remove(item);
                // After removal the first row gets focus; if the list is empty, focus stays
                // unchanged.
                if (((G47)DataSource).List.Count > 0)
                    view.FocusedRow = ((G47)DataSource).List[0];
            }
        }

        private void ePaymentCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            DateTime dateDoc = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(42, dateDoc).Exec(grid.GetFocusedRow(), null))
                eCountDay.Focus();
        }

        private void eUnits_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            DateTime dateDoc = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(2, dateDoc).Exec(grid.GetFocusedRow(), null))
                eRateTotal2.Focus();
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && Keyboard.FocusedElement != null)
            {
                // Pushes the editor's text into its binding before focus leaves, so Enter commits
                // the value.
                Utils.RefreshBinding(sender);
                if (view != null && view.FocusedRow != null)
                {
                    object row = view.FocusedRow;
                    (Keyboard.FocusedElement as UIElement).MoveFocus(
                        new TraversalRequest(FocusNavigationDirection.Next));
                    // Restores the row saved before the move, so the grid stays on the same record
                    // after focus moves to the next editor.
                    view.FocusedRow = row;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            bAdd.Focus();

        }

        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            G47Item current = grid.GetFocusedRow() as G47Item;
            if (current == null) return;
            // For rows [A, B, C] with C focused, i is 2; the swap gives [A, C, B] and C stays
            // focused at index 1.
            int i = DataSource.ResultList.IndexOf(current);
            if (i > 0)
            {
                DataSource.ResultList[i] = DataSource.ResultList[i - 1];
                DataSource.ResultList[i - 1] = current;
                // The focused object is the same after the swap; clearing focus first makes the
                // next assignment a real change rather than a repeat.
                view.FocusedRow = null;
                view.FocusedRow = DataSource.ResultList[i - 1];
            }
        }

        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            G47Item current = grid.GetFocusedRow() as G47Item;
            if (current == null) return;
            int i = DataSource.ResultList.IndexOf(current);
            // The last row, at index Count - 1, cannot move down, so nothing happens.
            if (i < DataSource.ResultList.Count - 1)
            {
                DataSource.ResultList[i] = DataSource.ResultList[i + 1];
                DataSource.ResultList[i + 1] = current;
                view.FocusedRow = null;
                view.FocusedRow = DataSource.ResultList[i + 1];
            }
        }

        private void btPeni_click(object sender, RoutedEventArgs e)
        {

            // A blank row is created up front; it is handed to the dialog and is added itself only
            // if the dialog returns no rows.
            G47ItemKDTKTS item = new G47ItemKDTKTS(DataSource.MainObject);
            LayerManager lm = this.Tag as LayerManager;
            if (lm != null)
            {
                Broker.GTD.PeniCount frm = new GTD.PeniCount(item, (DataSource.MainObject.MainObject as BrokerDataClasses.GTD).gA.Date);
                frm.Owner = lm.Owner;
                var result = frm.ShowDialog();

                if (result == true)
                {
                    (DataSource.MainObject.MainObject as BrokerDataClasses.KDTKTS.KDTKTS).IsLockGB = true;
                    try
                    {
                        if (frm.G47Items.Count > 0)
                        {
                            foreach (var i in frm.G47Items)
                            {
                                ((G47)DataSource).List.Add(i);
                            }

                            // The last row from the dialog gets focus, and editing continues at
                            // the payment code.
                            view.FocusedRow = frm.G47Items.LastOrDefault();
                            ePaymentCode.Focus();
                        }
                        else
                        {
                            ((G47)DataSource).List.Add(item);
                            view.FocusedRow = item;
                            ePaymentModeCode.Focus();
                        }
                    }
                    finally
                    {
                        (DataSource.MainObject.MainObject as BrokerDataClasses.KDTKTS.KDTKTS).IsLockGB = false;
                        if ((DataSource.MainObject.MainObject as BrokerDataClasses.KDTKTS.KDTKTS).AutoCalcGB)
                        {
                            (DataSource.MainObject.MainObject as BrokerDataClasses.KDTKTS.KDTKTS).DoCalcGB(false, false);
                        }
                    }

                }
            }
            else
            {
                // Without a LayerManager in Tag there is no owner window for the dialog, so the
                // handler throws instead.
                throw new Exception("Ошибка создлания окна расчета пени: LayerManager is null");
            }
        }

        private void eTaxBase_GotFocus(object sender, RoutedEventArgs e)
        {
            // Each focus starts a new edit, so any flag or text left from another editor is
            // cleared.
            _taxBaseUserEdited = false;
            _taxBaseTypedText = null;
            var edit = sender as NumericEdit;
            var item = grid.GetFocusedRow() as G47Item;
            if (edit != null && item != null)
            {
                // eTaxBase2 edits the Spec value and any other tax-base editor edits
                // TaxBaseManual; if the editor or row is missing, the previous original value
                // stays.
                _taxBaseOriginalValue = (edit == eTaxBase2)
                    ? item.TaxBaseSpecManual
                    : item.TaxBaseManual;
            }
        }

        private void eTaxBase_TextChanged(object sender, TextChangedEventArgs e)
        {
            var edit = sender as NumericEdit;
            // Text changes made while the editor lacks keyboard focus, such as binding updates, do
            // not count as user edits.
            if (edit != null && edit.IsKeyboardFocusWithin)
            {
                _taxBaseUserEdited = true;
                _taxBaseTypedText = edit.Text;
            }
        }

        private void eTaxBase_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!_taxBaseUserEdited) return;
            // Cleared first so a second LostFocus with no new typing does nothing.
            _taxBaseUserEdited = false;

            var edit = sender as NumericEdit;
            if (edit == null) return;
            var item = grid.GetFocusedRow() as G47Item;
            if (item == null) return;

            // Ручной режим недоступен при включённом глобальном авторасчёте —
            // игнорируем и оставляем исходное значение.
            if ((DataSource.MainObject.MainObject as BrokerDataClasses.GTD).AutoCalcG47) return;

            bool isSpec = edit == eTaxBase2;

            decimal newValue;
            if (!TryParseTaxBase(_taxBaseTypedText, out newValue))
                return;
            // A value equal to the one held at GotFocus is no edit: an original of 1000 and typed
            // "1000" ask nothing.
            if (newValue == _taxBaseOriginalValue)
                return;

            // The prompt asks either to turn manual mode on or to save a change already in manual
            // mode; Yes does both as needed.
            string question = item.TaxBaseIsManualModeOn
                ? "Сохранить изменение основы начисления?"
                : "Включить редактирование основы начисления?";

            if (DXMessageBox.Show(question, "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question)
                == System.Windows.MessageBoxResult.Yes)
            {
                if (!item.TaxBaseIsManualModeOn)
                    item.TaxBaseIsManualModeOn = true;

                if (isSpec)
                    item.TaxBaseSpecManual = newValue;
                else
                    item.TaxBaseManual = newValue;
            }
            else
            {
                // No writes the GotFocus value back, dropping what was typed. For example, with
                // 1000 originally, typing 1500 and answering No sets it to 1000 again.
                if (isSpec)
                    item.TaxBaseSpecManual = _taxBaseOriginalValue;
                else
                    item.TaxBaseManual = _taxBaseOriginalValue;
            }
        }

        private static bool TryParseTaxBase(string text, out decimal value)
        {
            // Blank text or a lone separator counts as zero. Clearing a field that held 1000 gives
            // 0 and a prompt; clearing one that held 0 gives nothing.
            string parsed = (text ?? "").Trim();
            if (parsed == "" || parsed == "." || parsed == ",") { value = 0; return true; }
            // Parsing uses the current culture's separators; text that fails to parse makes
            // LostFocus return and write nothing.
            return decimal.TryParse(parsed,
                System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.CurrentCulture, out value);
        }
    }

    public class G47ItemToBrush1Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            G47Item item = (G47Item)value;
            // Light gray when RateTotal is below RateTotal2 for sign "2", above it for any other
            // sign; equal values give white.
            if (item.ComparisonOperationsSign == "2")
            {
                if (item.RateTotal < item.RateTotal2)
                    return Brushes.LightGray;
                else
                    return Brushes.White;
            }
            else
            {
                if (item.RateTotal > item.RateTotal2)
                    return Brushes.LightGray;
                else
                    return Brushes.White;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public class G47ItemToBrush2Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The mirror of G47ItemToBrush1Converter: with sign "2", RateTotal 5 and RateTotal2
            // 10, this returns white and the first converter light gray. Both are white when the
            // rates are equal.
            G47Item item = (G47Item)value;
            if (item.ComparisonOperationsSign == "2")
            {
                if (item.RateTotal > item.RateTotal2)
                    return Brushes.LightGray;
                else
                    return Brushes.White;
            }
            else
            {
                if (item.RateTotal < item.RateTotal2)
                    return Brushes.LightGray;
                else
                    return Brushes.White;
            }
        }

        /// <summary>
        /// Both directions of these converters are one-way; ConvertBack always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public class IntToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value converts to 0 and so collapses; 3 or 0.5 gives Visible, and non-numeric
            // text throws.
            double d = System.Convert.ToDouble(value);
            if (d == 0)
                return System.Windows.Visibility.Collapsed;
            return System.Windows.Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
