/*
 * Provides a WPF editor for the payment rows of a guarantee calculation: a grid of rows plus
 * detail editors, and buttons to add, delete, reorder and look up row values in dictionaries.
 * Setting DataSource wires bindings and the grid's ItemsSource once a value arrives, so every
 * handler assumes it is already set and reaches the parent calculation through
 * MainObject.MainObject. Lookup buttons open a dictionary for the focused row and move focus to
 * the next field on success. Three focus and text handlers share state to detect a typed tax base
 * and confirm switching it to manual mode. Converters at the end colour and hide grid cells.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;
using BrokerDataClasses;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using CommonControl;
using DevExpress.Xpf.Grid;
using Sector.Core;
using DictionarysTable = BaseDict.BaseDictionary;

namespace Broker.PGC
{
    public partial class eG47 : UserControl
    {
        /// <summary>
        /// The change callback does all the wiring, so bindings exist only after a value has been
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(G47PGC), typeof(eG47), new PropertyMetadata(DataSourceChanged));

        public G47PGC DataSource
        {
            // The cast uses "as", so a stored value of another type reads back as null rather than
            // throwing.
            get { return GetValue(DataSourceProperty) as G47PGC; }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Set by DataSourceChanged to the control whose DataSource changed; the static callback
        /// uses it to reach that instance's editors.
        /// </summary>
        private static eG47 control;

        public eG47()
        {
            InitializeComponent();
            // Lets the date editor treat DateTime.MinValue as its empty value.
            eRateUseDate.NullValue = DateTime.MinValue;
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataSource is rejected outright; every handler below dereferences it without
            // checks.
            if (e.NewValue == null) throw new Exception("eG2i.DataSource не может быть null.");

            control = (eG47)sender;

             // Only a G47 gets bindings and rows; any other value leaves the editors unbound.
             if(e.NewValue is G47)
            {
                G47 g47 = (G47)e.NewValue;

                Binding b = new Binding("AutoCalcG47Binding");
                // The auto-recalculate flag lives on the parent PGC, two MainObject levels above
                // the row collection, not on g47.
                b.Source = (BrokerDataClasses.PaymentGuaranteeCalculation.PGC)(((SaveObject)g47).MainObject.MainObject);
                control.chkAutoRecalc.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, b);

                b = new Binding("ReturnCurrency");
                b.Mode = BindingMode.TwoWay;
                b.Source = g47;
                control.eReturnCurrency.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);

                b = new Binding("ReturnAmount");
                b.Mode = BindingMode.TwoWay;
                b.Source = g47;
                control.eReturnAmount.SetBinding(NumericEdit.EditValueProperty, b);

                // The grid shows ResultList, while the unbound column and add or delete work on
                // List.
                control.grid.ItemsSource = ((G47PGC)g47).ResultList;
            }
        }

        /// <summary>
        /// The hosting LayerManager is expected in Tag; this control's Z index identifies which
        /// layer to drop.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            // ListSourceRowIndex indexes List directly, so the unbound value depends on List and
            // the grid source keeping the same row order.
            e.Value = ((G47)DataSource).List[e.ListSourceRowIndex];
        }

        private void buttonEdit2_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            // Dictionary 2 here is filtered by the parent calculation's gA.Date, whereas
            // eUnits_DefaultButtonClick opens the same dictionary with the document date from
            // GTDService.
            DictionarysTable dt = AppData.Dictionarys.GetDictionary(2, new object[]{(((SaveObject)DataSource).MainObject.MainObject as BrokerDataClasses.PaymentGuaranteeCalculation.PGC).gA.Date});

            dt.Exec(grid.GetFocusedRow(), null);
        }

        private void ePaymentModeCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            DateTime date = GTDService.GetDocumentDate(DataSource);
            DictionarysTable dt = AppData.Dictionarys.GetDictionary(35, new object[] { date });

            // Exec returns true when a value was applied to the row; only then does focus advance.
            if (dt.Exec(grid.GetFocusedRow(), null))
                eTaxBase1.Focus();
        }

        private void eCurrency_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            DateTime date = GTDService.GetDocumentDate(DataSource);
            DictionarysTable dt = AppData.Dictionarys.GetDictionary(12, new object[] { date });

            if (dt.Exec(grid.GetFocusedRow(), null))
                eCount.Focus();
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row is created against the same parent object as DataSource, then focused so
            // the user starts with its payment mode.
            G47ItemPGC pgc = new G47ItemPGC(((SaveObject)DataSource).MainObject);
            ((G47)DataSource).List.Add(pgc);
            view.FocusedRow = pgc;
            ePaymentModeCode.Focus();
        }

         private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            MessageBoxResult result = DevExpress.Xpf.Core.DXMessageBox.Show("Вы уверенны что хотите удалить запись?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                G47ItemPGC pgc = (G47ItemPGC)grid.GetFocusedRow();
                // Scans PreviousList from the end and removes only the last entry whose
                // PaymentModeCode and ItemType both match the deleted row; other duplicates stay.
                // Counting down keeps indexes valid while removing.
                for (int index = DataSource.PreviousList.Count - 1; index >= 0; index--) 
				{  
					if ((DataSource.PreviousList[index].PaymentModeCode == pgc.PaymentModeCode) && (DataSource.PreviousList[index].ItemType == pgc.ItemType)) 
                    {
						DataSource.PreviousList.RemoveAt(index);
						break;
					}
				}
                ((G47)DataSource).List.Remove(pgc);
                // After deletion focus jumps to the first row; with an empty list nothing is
                // focused.
                if (((G47)DataSource).List.Count > 0)
                    view.FocusedRow = ((G47)DataSource).List[0];
            }
        }

        private void ePaymentCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            DateTime date = GTDService.GetDocumentDate(DataSource);
            DictionarysTable dt = AppData.Dictionarys.GetDictionary(42, new object[] { date });

            if (dt.Exec(grid.GetFocusedRow(), null))
                eCountDay.Focus();
        }

        private void eUnits_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;
            DateTime date = GTDService.GetDocumentDate(DataSource);
            DictionarysTable dt = AppData.Dictionarys.GetDictionary(2, new object[] { date });

            if (dt.Exec(grid.GetFocusedRow(), null))
                eRateTotal2.Focus();
        }


        void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // Pushes the editor's pending text into its source before focus leaves it.
                Utils.RefreshBinding(sender);

                if (view != null && view.FocusedRow != null)
                {
                    // Moving focus can change the grid's focused row, so it is saved and restored
                    // to keep editing on the same row.
                    var focusedRow = view.FocusedRow;
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    view.FocusedRow = focusedRow;
                } 
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            bAdd.Focus();
        }

        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            G47ItemPGC pgc = grid.GetFocusedRow() as G47ItemPGC;

            if (pgc == null) return;

            // Swaps the focused row with its upper neighbour; for index 0 nothing moves. Example:
            // rows A,B,C with B focused become B,A,C with B still focused.
            int index = DataSource.ResultList.IndexOf(pgc);
            if (index > 0)
            {
                DataSource.ResultList[index] = DataSource.ResultList[index - 1];
                DataSource.ResultList[index - 1] = pgc;
                // pgc was already the focused object, so clearing first makes the next assignment
                // a real change the grid reacts to.
                view.FocusedRow = null;
                view.FocusedRow = DataSource.ResultList[index - 1];
            }
        }

        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            G47ItemPGC pgc = grid.GetFocusedRow() as G47ItemPGC;
            if (pgc == null) return;

            int index = DataSource.ResultList.IndexOf(pgc);
            // The last row cannot move down; for others the row trades places with the one below
            // it.
            if (index < DataSource.ResultList.Count - 1)
            {
                DataSource.ResultList[index] = DataSource.ResultList[index + 1];
                DataSource.ResultList[index + 1] = pgc;
                view.FocusedRow = null;
                view.FocusedRow = DataSource.ResultList[index + 1];
            }
        }

        // Наброски кода для автоматического расчета начилсенных пеней
        private void btPeni_click(object sender, RoutedEventArgs e)
        {
            // This empty row is passed to the dialog and is added itself only when the dialog
            // returns no computed rows.
            G47ItemPGC pgc = new G47ItemPGC(((SaveObject)DataSource).MainObject);
            LayerManager m = this.Tag as LayerManager;

            // The dialog's owner window comes from the LayerManager in Tag; without it the command
            // throws instead of opening.
            if (m != null)
            {
                Broker.GTD.PeniCount peni_win = new Broker.GTD.PeniCount(pgc, (((SaveObject)DataSource).MainObject.MainObject as BrokerDataClasses.PaymentGuaranteeCalculation.PGC).gA.Date) { Owner = m.Owner };
                bool? result = peni_win.ShowDialog();

                // ShowDialog returns null or false on cancel; only an explicit true adds rows.
                if (result.HasValue && result.Value == true)
                {
                    if (peni_win.G47Items.Count > 0)
                    {
                        foreach (G47Item pgc1 in peni_win.G47Items)
                        {
                            ((G47)DataSource).List.Add(pgc1);
                        }

                        // Focus lands on the last computed row, with the cursor on the payment
                        // code.
                        view.FocusedRow = peni_win.G47Items.LastOrDefault();   
                        ePaymentCode.Focus();
                    }
                    else
                    {
                        ((G47)DataSource).List.Add(pgc);

                        view.FocusedRow = pgc;
                        ePaymentModeCode.Focus();
                    }

                }
                
            }
            else throw new Exception("Ошибка создлания окна расчета пени: LayerManager is null");
        }

        /// <summary>
        /// Set only by typing while an editor has keyboard focus; LostFocus acts only when it is
        /// true.
        /// </summary>
        bool _taxBaseUserEdited = false;
        /// <summary>
        /// Text as last typed, parsed on LostFocus instead of the editor's bound value.
        /// </summary>
        string _taxBaseTypedText = null;
        /// <summary>
        /// Manual value captured on GotFocus; restored when the user declines the change.
        /// </summary>
        decimal _taxBaseOriginalValue = 0m;

        private void eTaxBase_GotFocus(object sender, RoutedEventArgs e)
        {
            _taxBaseUserEdited = false;
            _taxBaseTypedText = null;
            var edit = sender as NumericEdit;
            var item = grid.GetFocusedRow() as G47Item;
            if (edit != null && item != null)
            {
                // eTaxBase2 edits the quantity-based manual value TaxBaseSpecManual; any other
                // sender edits TaxBaseManual.
                _taxBaseOriginalValue = edit == eTaxBase2 ? item.TaxBaseSpecManual : item.TaxBaseManual;
            }
        }

        private void eTaxBase_TextChanged(object sender, TextChangedEventArgs e)
        {
            var edit = sender as NumericEdit;
            // Requiring keyboard focus filters out text changes caused by bindings or row
            // switches, so only real typing counts.
            if (edit != null && edit.IsKeyboardFocusWithin)
            {
                _taxBaseUserEdited = true;
                _taxBaseTypedText = edit.Text;
            }
        }

        private void eTaxBase_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!_taxBaseUserEdited)
                return;
            // Reset before the early returns so one edit prompts at most once.
            _taxBaseUserEdited = false;

            var edit = sender as NumericEdit;
            if (edit == null)
                return;

            var item = grid.GetFocusedRow() as G47Item;
            if (item == null)
                return;

            // With automatic recalculation on, the typed value is left to the binding and no
            // prompt appears.
            if (((BrokerDataClasses.PaymentGuaranteeCalculation.PGC)((SaveObject)DataSource).MainObject.MainObject).AutoCalcG47)
                return;

            bool isQty = edit == eTaxBase2;

            decimal parsedValue;
            // Unparsable text, or text equal to the original, ends here without asking. Example:
            // original 100 and typed "150" goes on to the prompt; typed "100" does not.
            if (!TryParseTaxBase(_taxBaseTypedText, out parsedValue) || parsedValue == _taxBaseOriginalValue)
                return;

            // The wording depends on whether manual mode is already on: saving an edit versus
            // turning manual editing on.
            string question = item.TaxBaseIsManualModeOn
                ? "Сохранить изменение основы начисления?"
                : "Включить редактирование основы начисления?";

            if (DevExpress.Xpf.Core.DXMessageBox.Show(question, "Внимание",
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Manual mode is switched on before the value is stored.
                if (!item.TaxBaseIsManualModeOn)
                    item.TaxBaseIsManualModeOn = true;
                if (isQty)
                    item.TaxBaseSpecManual = parsedValue;
                else
                    item.TaxBaseManual = parsedValue;
            }
            else
            {
                // Declining writes the original back, undoing whatever the binding may have stored
                // from the typed text.
                if (isQty)
                    item.TaxBaseSpecManual = _taxBaseOriginalValue;
                else
                    item.TaxBaseManual = _taxBaseOriginalValue;
            }
        }

        private static bool TryParseTaxBase(string text, out decimal value)
        {
            // Blank text or a lone separator counts as zero, so clearing the field means zero
            // rather than a parse failure.
            var s = (text ?? "").Trim();
            if (s == "" || s == "." || s == ",")
            {
                value = 0m;
                return true;
            }
            // Parses with the user's culture and NumberStyles.Number, which accepts that culture's
            // decimal and group separators; in a culture using a comma, "12,5" gives 12.5.
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }
    }

    public class IntToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double val = System.Convert.ToDouble(value);
            if (val == 0)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back always throws.
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public class G47ItemToBrush1Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a G47ItemPGC; anything else fails the cast.
            G47ItemPGC pgc = (G47ItemPGC)value;

            // Sign "2" means the result must not be lower; a RateTotal below RateTotal2 greys the
            // cell. Example: 5 against 7 gives LightGray, equal values give White.
            if (((G47Item)pgc).ComparisonOperationsSign == "2")  // в пользу "не меньше"
            {
                if (((G47Item)pgc).RateTotal < ((G47Item)pgc).RateTotal2)  // если получилось меньше, должно быть больше, иначе требуется ручная проверка
                    return System.Windows.Media.Brushes.LightGray;
                else
                    return System.Windows.Media.Brushes.White;
            }
            else
            {
                // For any other sign the reverse holds: RateTotal above RateTotal2 greys the cell.
                if (((G47Item)pgc).RateTotal > ((G47Item)pgc).RateTotal2)  // если получилось больше, должно быть меньше, иначе требуется ручная проверка
                    return System.Windows.Media.Brushes.LightGray;
                else
                    return System.Windows.Media.Brushes.White;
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
            G47ItemPGC pgc = (G47ItemPGC)value;

            // Mirror of G47ItemToBrush1Converter: with sign "2", 9 against 7 gives LightGray here
            // while the first converter gives White; equal values are White in both.
            if (((G47Item)pgc).ComparisonOperationsSign == "2")  // в пользу "не меньше"
            {
                if (((G47Item)pgc).RateTotal > ((G47Item)pgc).RateTotal2)  // если получилось больше, должно быть меньше (и это и есть доначисленный платеж), иначе требуется ручная проверка
                    return System.Windows.Media.Brushes.LightGray;
                else
                    return System.Windows.Media.Brushes.White;
            }
            else
            {
                if (((G47Item)pgc).RateTotal < ((G47Item)pgc).RateTotal2)  // если получилось меньше, должно быть больше, иначе требуется ручная проверка
                    return System.Windows.Media.Brushes.LightGray;
                else
                    return System.Windows.Media.Brushes.White;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
