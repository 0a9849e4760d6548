/*
 * Edits the list of G47 payment rows held by a document object. When DataSource is assigned, the
 * grid is bound to the list, the auto-recalculation checkbox is bound to the owning GTD, and the
 * control listens for the GTD's AutoCalcG47 flag so that rate editors and row buttons are locked
 * while auto-calculation is on. Dictionary lookups fill fields of the focused row. Buttons add,
 * delete, reorder and penalty-calculate rows, and Delete/Backspace in two lookup editors clears a
 * row value together with the matching tax selection on the goods item. The tax base editors use a
 * GotFocus, TextChanged, LostFocus handshake that asks for confirmation only when the user really
 * typed a different value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;


namespace Broker.GTD
{
    using GTD = BrokerDataClasses.GTD;

    /// <summary>
    /// Interaction logic for eG47.xaml
    /// </summary>
    public partial class eG47 : UserControl
    {
        #region member

        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// assigning a new G47 rewires the grid, the checkbox binding and the enabled state.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Set to the sender inside DataSourceChanged, because that callback is static and reaches
        /// the control's editors only through this field.
        /// </summary>
        private static eG47 control;
        /// <summary>
        /// Becomes true only when text changes while the editor has keyboard focus. It is reset on
        /// GotFocus and at the start of LostFocus, so LostFocus reacts only to real typing.
        /// </summary>
        private bool _taxBaseUserEdited;
        /// <summary>
        /// Raw text as the user typed it, kept because the NumericEdit has already reformatted its
        /// Text by the time LostFocus runs.
        /// </summary>
        private string _taxBaseTypedText;
        /// <summary>
        /// Manual tax base of the focused row as it was on GotFocus. It is used to skip unchanged
        /// input and to write the old value back when the user answers No.
        /// </summary>
        private decimal _taxBaseOriginalValue;

        #endregion member

        #region constructor

        public eG47()
        {
            InitializeComponent();
            // An empty rate date editor is represented by DateTime.MinValue rather than null.
            eRateUseDate.NullValue = DateTime.MinValue;
        }

        static eG47()
        {
            // The metadata carries only the change callback, with no default value.
            PropertyMetadata metaData = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G47), typeof(eG47), metaData);
        }

        #endregion constructor

        #region property

        public G47 DataSource
        {
            // Returns null when the stored value is missing or is not a G47.
            get { return GetValue(DataSourceProperty) as G47; }
            set { SetValue(DataSourceProperty, value); }
        }
        #endregion property

        #region function

        /// <summary>
        /// Throws on null because the handlers below dereference DataSource without checks. For a
        /// G47 it binds the checkbox, feeds the grid and subscribes to the GTD, which is reached
        /// through two MainObject hops.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eG2i.DataSource не может быть null.");

            control = (eG47)sender;

            // A non-null value that is not a G47 is accepted but leaves the control unwired.
            if (e.NewValue is G47)
            {
                G47 view = (G47)e.NewValue;
                // The checkbox is bound to AutoCalcG47Binding on the GTD rather than on the G47,
                // so toggling it changes the document-wide flag.
                Binding binding = new Binding("AutoCalcG47Binding");
                binding.Source = (GTD)view.MainObject.MainObject;
                control.chkAutoRecalc.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, binding);
                
                control.grid.ItemsSource = view.List;
                ((GTD)view.MainObject.MainObject).PropertyChanged += control.eG47_PropertyChanged;
                // Applies the initial state: editors are enabled only while auto-calculation is
                // off. Later toggles arrive through the PropertyChanged subscription made just
                // before this line.
                control.EnableComponents(!((GTD)view.MainObject.MainObject).AutoCalcG47);
            }
        }

        private void eG47_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts to changes of AutoCalcG47 only and ignores every other GTD property.
            if (e.PropertyName == "AutoCalcG47")
                EnableComponents(!((GTD)DataSource.MainObject.MainObject).AutoCalcG47);
        }

        /// <summary>
        /// enable=true means manual mode. For example, with AutoCalcG47 on the caller passes false,
        /// the rate totals become read-only, the add, delete and move buttons are disabled, and the
        /// title reads "включен".
        /// </summary>
        private void EnableComponents(bool enable)
        {
          
            // Both tax base editors stay writable in either mode. The LostFocus handshake ignores
            // edits while auto-calculation is on.
            eTaxBase1.IsReadOnly = false;
            eRateTotal.IsReadOnly = !enable;
            eTaxBase2.IsReadOnly = false;
            eRateTotal2.IsReadOnly = !enable;
            bAdd.IsEnabled = enable;
            bDelete.IsEnabled = enable;
            bDeleteProcessCalc.IsEnabled = enable;
            bUp.IsEnabled = enable;
            bDown.IsEnabled = enable;

            if (!enable)
                txtAutoCalcTitle.Text = "включен";
            else
                txtAutoCalcTitle.Text = "выключен";
        }

        /// <summary>
        /// Tag must hold the LayerManager; the control goes back below its own Z-index layer and
        /// clears the remembered layer type.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            // The unbound column receives the whole row object, found by its source index, so the
            // column template can bind to any of the item's fields.
            e.Value = DataSource.List[e.ListSourceRowIndex];
        }

        private void buttonEdit2_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // Lookups need a focused row to write into; without one the button does nothing.
            if (grid.GetFocusedRow() == null)
                return;

            // The dictionary is opened for the document's date, so the entries offered are those
            // for that date.
            DateTime docDate = GTDService.GetDocumentDate(DataSource);

            var dics = Dictionarys.GetDictionary(2, docDate);

            dics.Exec(grid.GetFocusedRow(), null);
        }

        private void ePaymentModeCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null)
                return;
            DateTime docDate = GTDService.GetDocumentDate(DataSource);

            // Only a successful pick moves focus on to the tax base editor.
            if (Dictionarys.GetDictionary(35, docDate).Exec(grid.GetFocusedRow(), null))
            {
                // Moving keyboard focus can shift the grid's focused row, so the row is saved here
                // and restored after the Focus call.
                var focusedRow = view.FocusedRow;
                eTaxBase1.Focus();
                view.FocusedRow = focusedRow;
            }
        }

        private void eCurrency_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null)
                return;
            DateTime docDate = GTDService.GetDocumentDate(DataSource);

            // After a currency is picked, focus moves on to the count editor.
            if (Dictionarys.GetDictionary(12, docDate).Exec(grid.GetFocusedRow(), null))
            {
                eCount.Focus();
            }
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row is tied to the same owner object as the list, then appended at the end
            // and focused so the following editors edit it.
            G47Item item = new G47Item(DataSource.MainObject);
            DataSource.List.Add(item);
            view.FocusedRow = item;

            ePaymentModeCode.Focus();
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens, not even the prompt, when no rows are selected.
            var sel = view.SelectedRows;
            if (sel == null || !sel.Any()) { return; }
            if (DXMessageBox.Show("Вы уверенны что хотите удалить запись?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The selection is copied with ToList first, so removing rows from the list cannot
                // change the sequence being walked.
                view.SelectedRows.Cast<G47Item>().ToList().ForEach(s =>
                {
                    DataSource.List.Remove(s);
                }
                );

                // Focus goes to the first remaining row; an empty list leaves the focus unset.
                if (DataSource.List.Count > 0)
                    view.FocusedRow = DataSource.List[0];
            }
        }

        private void bDeleteProcessCalc_Click(object sender, RoutedEventArgs e)
        {
            if (DXMessageBox.Show("Вы уверены что хотите удалить расчет процентов?", "Внимание", MessageBoxButton.YesNo,
                                  MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Rows with a positive NumberDays are treated as interest rows and removed. Rows
                // with zero or negative days stay, and no row selection is needed.
                DataSource.List.Where(x => x.NumberDays > 0).ToList().ForEach(x => DataSource.List.Remove(x));
                if (DataSource.List.Count > 0)
                    view.FocusedRow = DataSource.List[0];
            }
        }

        private void ePaymentCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null)
                return;
            DateTime docDate = GTDService.GetDocumentDate(DataSource);

            // After a successful pick from dictionary 42, focus moves on to the day count editor.
            if (Dictionarys.GetDictionary(42, docDate).Exec(grid.GetFocusedRow(), null))
            {
                eCountDay.Focus();
            }
        }

        private void eUnits_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null)
                return;
            DateTime docDate = GTDService.GetDocumentDate(DataSource);

            // Uses the same dictionary as buttonEdit2_DefaultButtonClick but, after a pick, moves
            // focus to the second rate total.
            if (Dictionarys.GetDictionary(2, docDate).Exec(grid.GetFocusedRow(), null))
            {
                eRateTotal2.Focus();
            }
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter commits the sender's binding before moving on, so the typed value reaches the
            // row before focus leaves the editor.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);

                // The focused row is saved and restored because moving focus to the next editor
                // can change the grid's focused row.
                object focusedRow = view.FocusedRow;

                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                view.FocusedRow = focusedRow;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Initial focus goes to the add button, so Enter or Space starts a new row.
            bAdd.Focus();
        }

        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            // Moving a row needs a focused G47Item; anything else is ignored.
            if ((grid.GetFocusedRow() as G47Item) == null)
                return;

            int idx = DataSource.List.IndexOf((grid.GetFocusedRow() as G47Item));
            // The top row (idx 0) stays in place. For example, with the focused item at idx 2, the
            // item at idx 1 is moved to slot 2 and the focused item is written into slot 1.
            if (idx > 0)
            {
                DataSource.List[idx] = DataSource.List[idx - 1];
                
                DataSource.List[idx - 1] = (G47Item)(grid.GetFocusedRow());

                // Clearing the focus first makes the next assignment a real change, so the grid
                // re-focuses the moved item at its new index.
                view.FocusedRow = null;
                view.FocusedRow = DataSource.List[idx - 1];
            }

        }

        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            if ((grid.GetFocusedRow() as G47Item) == null)
                return;

            int idx = DataSource.List.IndexOf((grid.GetFocusedRow() as G47Item));
            // The last row stays in place; otherwise the row below takes the current slot and the
            // focused item moves down by one.
            if (idx < DataSource.List.Count - 1)
            {
                DataSource.List[idx] = DataSource.List[idx + 1];
                DataSource.List[idx + 1] = (G47Item)(grid.GetFocusedRow());

                view.FocusedRow = null;
                view.FocusedRow = DataSource.List[idx + 1];
            }

        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // Opens the instruction for the "g47" section, using the current data source.
            Helper.OpenInstruction(DataSource, "g47");
        }

        private void eCurrency_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // All typed text is swallowed. The field can only be filled from the dictionary or
            // cleared with Delete/Backspace.
            e.Handled = true;
        }

        private void eUnits_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Delete/Backspace clears the row's second rate currency. For rows of a GTDGoody it also
        /// resets TaxCurrencyID on the goods' selected tax record, which is chosen by payment type
        /// and item type.
        /// </summary>
        private void eCurrency_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                G47Item item = grid.GetFocusedRow() as G47Item;
                if (item != null)
                {
                    item.RateCurrencyCode2 = "";
                    item.RateCurrencyName2 = "";

                    if (DataSource.MainObject is GTDGoody)
                    {
                        GTDGoody goody = (GTDGoody)(DataSource.MainObject);

                        // Only td5100 rows touch a selection, except for excise, where a td5500
                        // row clears SelectedExcise2 instead of SelectedExcise. Payment types not
                        // listed clear only the row.
                        switch (item.PaymentType)
                        {
                            case PaymentType.Duty:
                                if (item.ItemType == G47ItemType.td5100 && goody.SelectedDuty != null)
                                    goody.SelectedDuty.TaxCurrencyID = Guid.Empty;
                                break;
                            case PaymentType.Excise:
                                if (item.ItemType == G47ItemType.td5100 && goody.SelectedExcise != null)
                                    goody.SelectedExcise.TaxCurrencyID = Guid.Empty;
                                if (item.ItemType == G47ItemType.td5500 && goody.SelectedExcise2 != null)
                                    goody.SelectedExcise2.TaxCurrencyID = Guid.Empty;
                                break;
                            case PaymentType.Compensation:
                                if (item.ItemType == G47ItemType.td5100 && goody.SelectedAntideping != null)
                                    goody.SelectedAntideping.TaxCurrencyID = Guid.Empty;
                                break;
                            case PaymentType.Special:
                                if (item.ItemType == G47ItemType.td5100 && goody.SelectedSpecial != null)
                                    goody.SelectedSpecial.TaxCurrencyID = Guid.Empty;
                                break;
                            case PaymentType.Protduty:
                                if (item.ItemType == G47ItemType.td5100 && goody.SelectedSafeDuty != null)
                                    goody.SelectedSafeDuty.TaxCurrencyID = Guid.Empty;
                                break;
                        }
                    }
                }
            }
            // Every key is marked handled, not only Delete and Backspace, so the editor itself
            // receives no key presses.
            e.Handled = true;
        }

        /// <summary>
        /// Same pattern as eCurrency_PreviewKeyDown, but it clears the second unit qualifier and
        /// the TaxUnitID of the matching selected tax record.
        /// </summary>
        private void eUnits_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                G47Item item = grid.GetFocusedRow() as G47Item;
                if (item != null)
                {
                    item.RateTNVEDQualifierCode2 = "";
                    item.RateTNVEDQualifierName2 = "";

                    if (DataSource.MainObject is GTDGoody)
                    {
                        GTDGoody goody = (GTDGoody)(DataSource.MainObject);

                        switch (item.PaymentType)
                        {
                            case PaymentType.Duty:
                                if (item.ItemType == G47ItemType.td5100 && goody.SelectedDuty != null)
                                    goody.SelectedDuty.TaxUnitID = Guid.Empty;
                                break;
                            case PaymentType.Excise:
                                if (item.ItemType == G47ItemType.td5100 && goody.SelectedExcise != null)
                                    goody.SelectedExcise.TaxUnitID = Guid.Empty;
                                if (item.ItemType == G47ItemType.td5500 && goody.SelectedExcise2 != null)
                                    goody.SelectedExcise2.TaxUnitID = Guid.Empty;
                                break;
                            case PaymentType.Compensation:
                                if (item.ItemType == G47ItemType.td5100 && goody.SelectedAntideping != null)
                                    goody.SelectedAntideping.TaxUnitID = Guid.Empty;
                                break;
                            case PaymentType.Special:
                                if (item.ItemType == G47ItemType.td5100 && goody.SelectedSpecial != null)
                                    goody.SelectedSpecial.TaxUnitID = Guid.Empty;
                                break;
                            case PaymentType.Protduty:
                                if (item.ItemType == G47ItemType.td5100 && goody.SelectedSafeDuty != null)
                                    goody.SelectedSafeDuty.TaxUnitID = Guid.Empty;
                                break;
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void btPeni_click(object sender, RoutedEventArgs e)
        {
            // Created before the dialog and passed to it. It is added to the list only when the
            // dialog returns no computed rows.
            G47Item item = new G47Item(DataSource.MainObject);

            LayerManager mgr = Tag as LayerManager;
            if (mgr != null)
            {
                // The dialog is owned by the LayerManager's window and receives the document date
                // from the GTD header.
                var count = new PeniCount(item, (DataSource.MainObject.MainObject as GTD).gA.Date) { Owner = mgr.Owner };
                bool? st = count.ShowDialog();
                // A cancelled or closed dialog (false or null) adds nothing.
                if (st == null || !(bool)st)
                {
                    return;
                }

                // Computed rows are appended in the dialog's order. The last of them is focused
                // and the payment code editor gets focus.
                if (count.G47Items.Count > 0)
                {
                    foreach (var _item in count.G47Items)
                    {
                        DataSource.List.Add(_item);
                    }

                    view.FocusedRow = count.G47Items.LastOrDefault();

                    ePaymentCode.Focus();
                } else
                {
                    // With no computed rows, the item handed to the dialog is added with whatever
                    // the dialog set on it.
                    DataSource.List.Add(item);
                    view.FocusedRow = item;

                    ePaymentModeCode.Focus();
                }
            }
            else
            {
                // Without a LayerManager in Tag there is no owner window for the dialog, so the
                // click fails with an exception.
                throw new Exception("Ошибка создлания окна расчета пени: LayerManager is null");
            }
        }

        #region manual tax base

        private void eTaxBase_GotFocus(object sender, RoutedEventArgs e)
        {
            // При фокусе просто запоминаем состояние.
            // Реальное включение ручной основы отложим до LostFocus и только при фактическом user edit.
            _taxBaseUserEdited = false;
            _taxBaseTypedText = null;

            var edit = sender as CommonControl.NumericEdit;
            var item = grid.GetFocusedRow() as G47Item;
            if (edit != null && item != null)
            {
                // eTaxBase2 maps to TaxBaseSpecManual and the other editor to TaxBaseManual.
                // Without a focused row the snapshot keeps its previous value.
                _taxBaseOriginalValue = ReferenceEquals(edit, eTaxBase2)
                    ? item.TaxBaseSpecManual
                    : item.TaxBaseManual;
            }
        }

        private void eTaxBase_TextChanged(object sender, TextChangedEventArgs e)
        {
            var edit = sender as CommonControl.NumericEdit;
            // Text changes pushed by binding happen without keyboard focus and are ignored.
            if (edit != null && edit.IsKeyboardFocusWithin)
            {
                // IsKeyboardFocusWithin гарантирует, что это пользовательский ввод,
                // а не OnTextChanged через binding/EditValue = null
                _taxBaseUserEdited = true;
                _taxBaseTypedText = edit.Text;
            }
        }

        private void eTaxBase_LostFocus(object sender, RoutedEventArgs e)
        {
            // The flag is cleared before any other check, so a later LostFocus without new typing
            // does nothing.
            if (!_taxBaseUserEdited) return;
            _taxBaseUserEdited = false;

            var edit = sender as CommonControl.NumericEdit;
            if (edit == null) return;

            var item = grid.GetFocusedRow() as G47Item;
            if (item == null) return;

            // While auto-calculation is on, typed tax base values are neither confirmed nor
            // stored.
            if (((GTD)DataSource.MainObject.MainObject).AutoCalcG47) return;

            bool isSpec = ReferenceEquals(edit, eTaxBase2);

            // Берём текст, который пользователь реально набрал — НЕ edit.Text,
            // потому что к моменту LostFocus NumericEdit его уже переформатировал.
            decimal newValue;
            // Unparsable input ends the handshake silently, with no prompt.
            if (!TryParseTaxBase(_taxBaseTypedText, out newValue)) return;
            // For example, if the snapshot is 100 and the user typed "100,50", 100.50 differs and
            // a prompt follows; typing "100" again produces no prompt.
            if (newValue == _taxBaseOriginalValue) return;

            // A row that is not yet in manual mode is asked to switch it on; a row already in
            // manual mode is asked to save the change.
            string msg = item.TaxBaseIsManualModeOn
                ? "Сохранить изменение основы начисления?"
                : "Включить редактирование основы начисления?";

            var res = DXMessageBox.Show(msg, "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                if (!item.TaxBaseIsManualModeOn)
                {
                    item.TaxBaseIsManualModeOn = true;
                    // Re-applies the enabled state. Auto-calculation is known to be off at this
                    // point, so the controls end up enabled.
                    EnableComponents(!((GTD)DataSource.MainObject.MainObject).AutoCalcG47);
                }

                if (isSpec)
                    item.TaxBaseSpecManual = newValue;
                else
                    item.TaxBaseManual = newValue;
            }
            else
            {
                // Answering No writes the snapshot back, so the row keeps its earlier manual value
                // instead of the typed one.
                if (isSpec)
                    item.TaxBaseSpecManual = _taxBaseOriginalValue;
                else
                    item.TaxBaseManual = _taxBaseOriginalValue;
            }
        }


        /// <summary>
        /// Парсит строку с локальными разделителями ("100,50" в русской локали,
        /// если NumberDecimalSeparator = ','). decimal.TryParse(string) универсально
        /// принимает ровно NumberDecimalSeparator текущей культуры, поэтому
        /// "100,50" отлично парсится; та же строка, например, в en-US провалится.
        /// </summary>
        private static bool TryParseTaxBase(string text, out decimal value)
        {
            // Whitespace, a lone "." or a lone "," counts as zero, so clearing the field sets the
            // tax base to 0.
            string t = (text ?? "").Trim();
            if (t == "" || t == "." || t == ",")
            {
                // Пустой ввод -> ноль
                value = 0;
                return true;
            }
            // The Number style accepts surrounding whitespace, a leading or trailing sign, group
            // separators and one decimal separator. A lone "-" fails and returns false.
            return decimal.TryParse(t, System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.CurrentCulture, out value);
        }

        #endregion manual tax base

        private void View_OnFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Re-evaluates the state on every row change, and with no DataSource it locks the
            // controls.
            EnableComponents(DataSource != null && !((GTD)DataSource.MainObject.MainObject).AutoCalcG47);
        }
        #endregion function
    }
}
