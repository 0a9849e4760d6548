/*
 * A WPF user control (built on DevExpress editors and grids) that shows and edits a TableCosts
 * object: invoice and customs totals, weights, the cost calculation mode, and charges and
 * deductions, plus a second cost table per goods item and a list in the Dts1 tab. Everything
 * starts when DataSource is assigned: the setter binds every editor to fData, subscribes to its
 * change notifications and sets which editors are locked and which sums are highlighted. Selecting
 * tab index 1 rebuilds the per-goods grid, with one column for each charge whose allocation is
 * Manually, and totals computed by gridTable_CustomSummary through the shared summary array.
 * Dialogs that edit goods, and the reset button, reassign DataSource to null and back. Because the
 * setter ignores an unchanged value, this is what forces all bindings to rebuild.
 */
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.KTS;
using static BrokerDataClasses.OTR_DTS1;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using CommonControl;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Broker
{
    public partial class ucTotalTableCosts : UserControl
    {
        /// <summary>
        /// The cost table being edited. It is read directly by handlers that assume DataSource has
        /// been set to a non-null value.
        /// </summary>
        private TableCosts fData;
        /// <summary>
        /// The column whose header menu was opened last. viewTable_ShowGridMenu sets it and
        /// itemRemoveColumn_ItemClick reads it.
        /// </summary>
        private GridColumn activeColumn;
        /// <summary>
        /// The "remove field" entry of the column menu. InitiGridTableMenu creates a new one on
        /// every grid rebuild, and viewTable_ShowGridMenu enables it for each menu shown.
        /// </summary>
        private BarButtonItem itemRemoveColumn;
        /// <summary>
        /// The toggle button that opens menuColumns. It is captured in bAddColumn_Loaded rather
        /// than resolved by name, and stays null until that event fires.
        /// </summary>
        private ToggleButton bAddColumn;
        /// <summary>
        /// Running totals for custom summaries, one slot per charge field. Index 0 is
        /// TableCostG13a, up through index 14 for TableCostEX11, in the same order as the if chains
        /// in gridTable_CustomSummary.
        /// </summary>
        private decimal[] summary = new decimal[15];
        /// <summary>
        /// One popup reused for every "add column" click. bAddColumn_Click refills its items each
        /// time.
        /// </summary>
        private readonly ContextMenu menuColumns = new ContextMenu();
        public ucTotalTableCosts()
        {
            // The tab handler is attached here so that switching to the cost table tab always
            // rebuilds it from current data.
            InitializeComponent();
            tabControl.SelectionChanged += tabControl_SelectionChanged;
            // Closing the popup in any way (picking an item, clicking away or pressing Escape)
            // returns the toggle button to unchecked. This keeps its checked state tied to whether
            // the menu is open.
            menuColumns.Closed += (s, a) =>
            {
                if (bAddColumn != null)
                    bAddColumn.IsChecked = false;
            };
        }
		
        /// <summary>
        /// Detaches the currency handler that the DataSource setter attached to
        /// fData.TotalInvoiceValue.Currency. It must be called while fData is still set, and the
        /// Currency object must not have been swapped; otherwise the handler stays attached to the
        /// old object.
        /// </summary>
        public void UnhandledCurrencyChanged()
        {
            fData.TotalInvoiceValue.Currency.PropertyChanged -= Currency_PropertyChanged;
        }
        
		
		/// <summary>
		/// Reacts to changes in the bound TableCosts. Any change to a total or to a per-goods sum
		/// recolours the sum editors. A change of calculation mode relocks the total editors, so an
		/// edit made through cbCalcCostMode takes effect at once.
		/// </summary>
		private void fData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // TotalG25a and VerificationCustomsValueTenge are not read by HiglightSumGTD, but they
            // are listed here so that a change to either one still triggers a recolour.
            if (e.PropertyName == "TotalInvoiceValue" || e.PropertyName == "TotalInvoiceValueTenge" || e.PropertyName == "TotalCustomsValue"
                || e.PropertyName == "TotalWeightBrutto" || e.PropertyName == "TotalWeightNetto" || e.PropertyName == "SumInvoiceValue"
                || e.PropertyName == "SumCustomsValue" || e.PropertyName == "SumWeightBrutto" || e.PropertyName == "SumWeightNetto"
                || e.PropertyName == "TotalG25a" || e.PropertyName == "VerificationCustomsValueTenge")
            {
                HiglightSumGTD(fData);
            }
            if (e.PropertyName == "CalcCostMode")
            {
                SetEnabledTotalCustoms();
            }
        }
		
        /// <summary>
        /// Sets which of the three total editors can be typed into, based on CalcCostMode. Manually
        /// unlocks all three. ByInvoice locks the customs total in tenge, and ByCustoms locks both
        /// invoice totals. Each editor gets the "NumericEditDisable" style together with IsReadOnly
        /// = true, so that it looks locked as well as being locked. Any other mode value leaves the
        /// editors as they are.
        /// </summary>
        private void SetEnabledTotalCustoms()
        {
            switch (DataSource.CalcCostMode)
            {
                case CalcCostMode.Manually:
                    eTotalCustomsTenge.Style = (Style)this.FindResource("GTDTextEdit");
                    eTotalCustomsTenge.IsReadOnly = false;
                    eTotalInvoiceTenge.Style = (Style)this.FindResource("GTDTextEdit");
                    eTotalInvoiceTenge.IsReadOnly = false;
                    eTotalInvoiceInCurrency.Style = (Style)this.FindResource("GTDTextEdit");
                    eTotalInvoiceInCurrency.IsReadOnly = false;
                    break;
                case CalcCostMode.ByInvoice:
                    eTotalCustomsTenge.Style = (Style)this.FindResource("NumericEditDisable");
                    eTotalCustomsTenge.IsReadOnly = true;
                    eTotalInvoiceTenge.Style = (Style)this.FindResource("GTDTextEdit");
                    eTotalInvoiceTenge.IsReadOnly = false;
                    eTotalInvoiceInCurrency.Style = (Style)this.FindResource("GTDTextEdit");
                    eTotalInvoiceInCurrency.IsReadOnly = false;
                    break;
                case CalcCostMode.ByCustoms:
                    eTotalCustomsTenge.Style = (Style)this.FindResource("GTDTextEdit");
                    eTotalCustomsTenge.IsReadOnly = false;
                    eTotalInvoiceTenge.Style = (Style)this.FindResource("NumericEditDisable");
                    eTotalInvoiceTenge.IsReadOnly = true;
                    eTotalInvoiceInCurrency.Style = (Style)this.FindResource("NumericEditDisable");
                    eTotalInvoiceInCurrency.IsReadOnly = true;
                    break;
            }
        }
		
        /// <summary>
        /// The entry point of the control. Assigning the same instance again does nothing.
        /// Assigning null only clears the field and leaves the existing bindings in place.
        /// Assigning a new object rebuilds every binding and list source and subscribes to its
        /// events. Handlers elsewhere rely on this, and reassign the same object through null to
        /// force a full refresh.
        /// </summary>
        public TableCosts DataSource
        {
            get
            {
                return fData;
            }
            set
            {
                if (fData == value) return;
                fData = value;
                if (fData != null)
                {
                    // MainObject can be a GTD or something else. KTS2 is handled in button1_Click.
                    // The GTD-only parts below are skipped when the cast gives null.
                    BrokerDataClasses.GTD gtd = fData.MainObject as BrokerDataClasses.GTD;

                    
                    // The clear-columns button is only configured for GTDs dated on or after a
                    // fixed cutoff. For earlier documents, and for non-GTD sources, its visibility
                    // is left as the XAML set it.
                    if (gtd != null && gtd.gA.Date >= new DateTime(2017, 4, 1))
                    {
                        #region Не включать в расчет графу 12
                        //по Приказу того КГ РК №21 от 05 января 2017 года, с 1 апреля 2017 года в
                        bool supressG12Visible = gtd.IsG12Clear();

                        // When the GTD reports IsG12Clear, the button takes the control's own
                        // Visibility (visible while the control is visible). Otherwise it is
                        // collapsed. Its caption lists graphs 45 and 12, and adds 43 unless the
                        // regime direction is В.
                        button3.Visibility = supressG12Visible ? this.Visibility : System.Windows.Visibility.Collapsed;
                        button3.Content = gtd.Regime.Direction == Direction.В ? "Очищать графы 45,12" : "Очищать графы 45,12,43";
                        #endregion
                    }


                    // The direction is copied from the GTD only if the table has none yet. An
                    // existing Regim is never overwritten.
                    if (fData.Regim == Direction.None && gtd != null)
                        fData.Regim = gtd.Regime.Direction;

                    // Read-only values (rate, per-goods sums, computed customs amount in currency)
                    // use OneWay bindings. Editable totals use TwoWay bindings, so that typing
                    // writes back into fData.
                    Binding binding = new Binding("Rate");
                    binding.Source = fData;
                    binding.Mode = BindingMode.OneWay;
                    txtRate.SetBinding(TextBlock.TextProperty, binding);

                    binding = new Binding("TotalWeightBrutto");
                    binding.Source = fData;
                    binding.Mode = BindingMode.TwoWay;
                    eTotalWeightBrutto.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("TotalWeightNetto");
                    binding.Source = fData;
                    binding.Mode = BindingMode.TwoWay;
                    eTotalWeightNetto.SetBinding(NumericEdit.EditValueProperty, binding);

                    // UpdateSourceTrigger.PropertyChanged pushes the chosen mode into fData as
                    // soon as the combo changes, rather than on focus loss. That raises
                    // fData_PropertyChanged, which relocks the editors at once.
                    binding = new Binding("CalcCostMode");
                    binding.Source = fData;
                    binding.Mode = BindingMode.TwoWay;
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    cbCalcCostMode.SetBinding(BaseEdit.EditValueProperty, binding);

                    // The currency code and the invoice amount are bound to the TotalInvoiceValue
                    // sub-object (its Currency.Code and Count), not to fData itself.
                    binding = new Binding("Code");
                    binding.Source = fData.TotalInvoiceValue.Currency;
                    binding.Mode = BindingMode.TwoWay;
                    eInvoiceCurrencyCode.SetBinding(TextBox.TextProperty, binding);

                    binding = new Binding("Count");
                    binding.Source = fData.TotalInvoiceValue;
                    binding.Mode = BindingMode.TwoWay;
                    eTotalInvoiceInCurrency.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("TotalInvoiceValueTenge");
                    binding.Source = fData;
                    binding.Mode = BindingMode.TwoWay;
                    eTotalInvoiceTenge.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("TotalCustomsInCurrency");
                    binding.Source = fData;
                    binding.Mode = BindingMode.OneWay;
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    eTotalCustomsInCurrency.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("TotalCustomsValue");
                    binding.Source = fData;
                    binding.Mode = BindingMode.TwoWay;
                    eTotalCustomsTenge.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("SumCustomsValue");
                    binding.Source = fData;
                    binding.Mode = BindingMode.OneWay;
                    eSumCustomsValue.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("SumInvoiceValue");
                    binding.Source = fData;
                    binding.Mode = BindingMode.OneWay;
                    eSumInvoiceValue.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("SumWeightBrutto");
                    binding.Source = fData;
                    binding.Mode = BindingMode.OneWay;
                    eSumWeightBrutto.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("SumWeightNetto");
                    binding.Source = fData;
                    binding.Mode = BindingMode.OneWay;
                    eSumWeightNetto.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("SumChargesAndDeductions");
                    binding.Source = fData;
                    binding.Mode = BindingMode.OneWay;
                    eSumChargesAndDeductions.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("SumStatChargesAndDeductions");
                    binding.Source = fData;
                    binding.Mode = BindingMode.TwoWay;
                    eSumStatChargesAndDeductions.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("SumStatWeight");
                    binding.Source = fData;
                    binding.Mode = BindingMode.TwoWay;
                    eSumStatWeight.SetBinding(NumericEdit.EditValueProperty, binding);

                    binding = new Binding("TotalSumStatChargesAndDeductions");
                    binding.Source = fData;
                    binding.Mode = BindingMode.OneWay;
                    eTotalSumStatChargesAndDeductions.SetBinding(NumericEdit.EditValueProperty, binding);


                    // The first tab's grid lists the TotalCostList entries themselves. The
                    // per-goods grid on tab index 1 is filled separately by UpdateGridTable.
                    grid.ItemsSource = fData.TotalCostList;
                    tb_sum_header.Text = fData.IsKTS ? "СУММА ГРАФ ПО КТС" : "СУММА ГРАФ ПО ДТ";
                    DateTime date = GTDService.GetDocumentDate(fData);
                    // The currency lookup is loaded from dictionary 12 as of the document date, so
                    // the currencies offered follow the date of the declaration.
                    cbCurrencyCode.ItemsSource = AppData.Dictionarys.GetDictionary(12, date).List;

                    cbCalcCostMode.ValueMember = "Code";
                    cbCalcCostMode.DisplayMember = "Name";
                    cbCalcCostMode.ItemsSource = new sprCalcCostMode(fData.IsKTS);

                    cbAllocationAlgorithm.ValueMember = "Code";
                    cbAllocationAlgorithm.DisplayMember = "Name";
                    cbAllocationAlgorithm.ItemsSource = new sprAllocationAlgorithm();

                    // Subscribing comes before the mode and highlight setup, so that change
                    // notifications from the new source are caught from here on. The two calls
                    // that follow bring the editors in line with the current values without
                    // waiting for a change.
                    fData.PropertyChanged += fData_PropertyChanged;
                    SetEnabledTotalCustoms();
                    HiglightSumGTD(fData);
                    fData.TotalInvoiceValue.Currency.PropertyChanged += Currency_PropertyChanged;
                    // These controls are enabled, and the calculation warning is hidden, every
                    // time a non-null source is bound.
                    cbCalcCostMode.IsEnabled = true;
                    bRecalc.IsEnabled = true;
                    tbWarningCalc.Visibility = System.Windows.Visibility.Hidden;
                    // The Dts1 tab works through its DataContext rather than through explicit
                    // bindings.
                    tabDts1.DataContext = fData.Dts1;
                    // Change tracking on Dts1 is switched off while UpdateBinding runs. The
                    // finally block switches it back on even if UpdateBinding throws, so the table
                    // is never left with changes disabled.
                    fData.DtsChangeDisable();
                    try
                    {
                        fData.Dts1.UpdateBinding();
                    }
                    finally
                    { 
                        fData.DtsChangeEnable();
                    }
                    
                }

                
            }
        }
		
        /// <summary>
        /// Attached to and detached from the invoice currency by the DataSource setter and
        /// UnhandledCurrencyChanged. The body is empty, so currency changes trigger nothing here.
        /// </summary>
        private void Currency_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
		
        /// <summary>
        /// Warns when the stored rate of a currency is not dated on the declaration date. Only the
        /// date parts are compared, so a rate dated 10.03 at 15:00 matches a document dated 10.03
        /// at 09:00, but a rate dated 09.03 does not. Tenge (KZT) is skipped, and so are codes
        /// missing from fData.CurrencyList. The message shows the currency name, both dates in
        /// dd.MM.yyyy form and the RateForEd value.
        /// </summary>
        private void CheckRateOnDate(string currencyCode, DateTime date)
        {
            if (currencyCode == "KZT") return;
            if (!fData.CurrencyList.CurrencyExists(currencyCode)) return;
            CurrencyInfo info = fData.CurrencyList.GetCurrencyInfo(currencyCode);
            if (!info.Date.Date.Equals(date.Date))
            {
                string message = string.Format("Дата курса валюты \"{0}\" не соответствует дате заполнения декларации!\r\nДата курса \"{0}\": {1} ({3})\r\nДата заполнения: {2}",
                    info.NameCurrency, info.Date.ToString("dd.MM.yyyy"), date.ToString("dd.MM.yyyy"), info.RateForEd);
                MessageBox.Show(message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

		
        /// <summary>
        /// Turns a per-goods sum red whenever it differs at all from the matching declared total,
        /// and black otherwise. For example, TotalWeightBrutto 100 against SumWeightBrutto 99.5
        /// gives a difference of 0.5 &gt; 0, so the sum turns red. There is no tolerance, so even a
        /// rounding gap in the last digit is highlighted. The invoice check compares against
        /// TotalInvoiceValue.Count, the amount in currency.
        /// </summary>
        private void HiglightSumGTD(TableCosts tableCosts)
        {
            eSumInvoiceValue.Foreground = Math.Abs(tableCosts.TotalInvoiceValue.Count - tableCosts.SumInvoiceValue) > 0 ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;
            eSumCustomsValue.Foreground = Math.Abs(tableCosts.TotalCustomsValue - tableCosts.SumCustomsValue) > 0 ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;
            eSumWeightBrutto.Foreground = Math.Abs(tableCosts.TotalWeightBrutto - tableCosts.SumWeightBrutto) > 0 ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;
            eSumWeightNetto.Foreground = Math.Abs(tableCosts.TotalWeightNetto - tableCosts.SumWeightNetto) > 0 ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;
        }
		
        /// <summary>
        /// Pressing Enter in an editor calls Utils.RefreshBinding on the sender first, then moves
        /// keyboard focus to the next element. The refresh comes before focus leaves the editor.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Enter in the grid moves to the next row. The event is not marked handled, so the key
        /// also reaches the grid.
        /// </summary>
        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                GridCommands.MoveNextRow.Execute(null, null);
            }
        }

        /// <summary>
        /// Enter in the calculation mode combo moves focus to the next element. Marking it handled
        /// stops the combo from acting on the same key press.
        /// </summary>
        private void cbCalcCostMode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens the currency dictionary (code 12, as of the document date) to pick the invoice
        /// currency into TotalInvoiceValue.Currency. Focus moves to the invoice amount only when
        /// Exec returns true.
        /// </summary>
        private void linkInvoiceCurrency_Click(object sender, RoutedEventArgs e)
        {
            DateTime date = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(12, date).Exec(fData.TotalInvoiceValue.Currency, null))
            {
                eTotalInvoiceInCurrency.Focus();
            }
        }
		
		/// <summary>
		/// Skipped in the designer, where no data source is set. At runtime it assumes DataSource
		/// is already assigned. It checks the invoice currency's rate date against the document
		/// date once per load, then puts focus on the currency code.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            DateTime date = GTDService.GetDocumentDate(DataSource);
            CheckRateOnDate(fData.TotalInvoiceValue.Currency.Code, date);
            eInvoiceCurrencyCode.Focus();
        }
		
		private void eTotalInvoiceInCurrency_GotFocus(object sender, RoutedEventArgs e)
        {
        }
		
        private void digitalEdit_GotFocus(object sender, RoutedEventArgs e)
        {
        }
		
        private void digitalEdit_LostFocus(object sender, RoutedEventArgs e)
        {
        }
		
        /// <summary>
        /// Marking the spin handled stops the numeric editor from changing its value through spin
        /// input, so amounts only change by typing.
        /// </summary>
        private void PART_Editor_Spin(object sender, SpinEventArgs e)
        {
            e.Handled = true;
        }
		
        private void bCurrencyRates_Click(object sender, RoutedEventArgs e)
        {
            DataSource.OpenCurrencyList();
        }
		
        /// <summary>
        /// Asks the cost table to recalculate its goods. This handler is also called at the end of
        /// button2_Click.
        /// </summary>
        private void bRecalc_Click(object sender, RoutedEventArgs e)
        {
            DataSource.RecalcGoodys();
        }

        /// <summary>
        /// Builds a numbered flat list of goods for the GratisDelivery dialog. Each top-level item
        /// gets its position as a string. A total item is followed by its sub-items from ListGoodys
        /// (matched on TotalGoodyID), numbered with an indent. For example, a total item in
        /// position 1 with two sub-items gives "1", "   1.1", "   1.2", and the next item gives
        /// "2". GoodyNumForTable is written onto the goods objects themselves.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            var window = new GratisDelivery();
            var gtd = DataSource.MainObject as BrokerDataClasses.GTD;
            var kts = DataSource.MainObject as KTS2;
            var goodyList = new BindingList<GTDGoody>();
            // GTD and KTS2 sources go through the same numbering logic. Any other MainObject,
            // including null, throws before the dialog opens.
            if (gtd != null)
            {
                for (int i = 0; i < gtd.Goodys.Count; i++)
                {
                    gtd.Goodys[i].GoodyNumForTable = (i + 1).ToString();
                    goodyList.Add(gtd.Goodys[i]);
                    if (gtd.Goodys[i].IsTotalGoody)
                    {
                        int subNum = 0;
                        foreach (var subGoody in gtd.ListGoodys.Where(t => t.TotalGoodyID.Equals(gtd.Goodys[i].ID)))
                        {
                            subNum++;
                            subGoody.GoodyNumForTable = string.Format("   {0}.{1}", i + 1, subNum);
                            goodyList.Add(subGoody);
                        }
                    }
                }
            }
            else if (kts != null)
            {
                for (int i = 0; i < kts.Goodys.Count; i++)
                {
                    kts.Goodys[i].GoodyNumForTable = (i + 1).ToString();
                    goodyList.Add(kts.Goodys[i]);
                    if (kts.Goodys[i].IsTotalGoody)
                    {
                        int subNum = 0;
                        foreach (var subGoody in kts.ListGoodys.Where(t => t.TotalGoodyID.Equals(kts.Goodys[i].ID)))
                        {
                            subNum++;
                            subGoody.GoodyNumForTable = string.Format("   {0}.{1}", i + 1, subNum);
                            goodyList.Add(subGoody);
                        }
                    }
                }
            }
            else
            {
                throw new Exception("неверный тип приведения (значение пусто). BrokerDataClasses.ucTotalTableCosts ");
            }

            // The dialog is modal. Once it closes, DataSource is set to null and back, so that
            // every binding and sum reflects whatever the dialog changed. Assigning the same
            // object directly would be ignored by the setter.
            window.DataSource = goodyList;
            window.ShowDialog();
            var save = DataSource;
            DataSource = null;
            DataSource = save;
        }

        /// <summary>
        /// Resets the table through ResetByG42, rebinds by setting DataSource to null and back, and
        /// then recalculates the goods. The rebind comes before the recalculation, so the
        /// recalculation runs with the rebuilt bindings in place.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            DataSource.ResetByG42();
            var save = DataSource;
            DataSource = null;
            DataSource = save;
            bRecalc_Click(sender, e);
        }
		
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
		
        private void view_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
        }
		
        /// <summary>
        /// Runs the table's statistical cost calculation. The results reach SumStat* editors
        /// through their bindings.
        /// </summary>
        private void bRecalcStatisticalCosts_Click(object sender, RoutedEventArgs e)
        {
            fData.CalcStatisticalCost();
        }
		
        private GridColumn CreateColumn(ChargesAndDeductionsType chargesAndDeductionsType, string currencyName)
        {
            // Tag holds the charge type. itemRemoveColumn_ItemClick, viewTable_ShowGridMenu and
            // viewTable_PreviewKeyDown use a non-null Tag to tell charge columns from the fixed
            // ones. The header joins the enum description with the currency name in brackets.
            var column = new GridColumn()
            {
                HeaderTemplate = (DataTemplate)this.gridTable.FindResource("wrapHeaderTemplate"),
                CellTemplate = (DataTemplate)this.FindResource("NumericTextEdit_White"),
                Tag = chargesAndDeductionsType,
                Header = EnumHelper.GetEnumDescription(chargesAndDeductionsType) + " (" + currencyName + ")"
            };
            // Each charge type maps to one TableCost property of the goods rows.
            // CreateTotalSummary must use the same field names, or the totals will not line up
            // with the columns.
            switch (chargesAndDeductionsType)
            {
                case ChargesAndDeductionsType.ExciseTax:
                    column.Name = "clmG13a";
                    column.FieldName = "TableCostG13a";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.Vat:
                    column.Name = "clmG13b";
                    column.FieldName = "TableCostG13b";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.StateDuty:
                    column.Name = "clmG14a";
                    column.FieldName = "TableCostG14a";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.CustomDuty:
                    column.Name = "clmG14b";
                    column.FieldName = "TableCostG14b";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.AntidumpingDuty:
                    column.Name = "clmG14v";
                    column.FieldName = "TableCostG14v";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.SpecialDuty:
                    column.Name = "clmG14g";
                    column.FieldName = "TableCostG14g";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.CustomsFee:
                    column.Name = "clmG15";
                    column.FieldName = "TableCostG15";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.SpecialCommission:
                    column.Name = "clmG16";
                    column.FieldName = "TableCostG16";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.OtherCharges:
                    column.Name = "clmG17";
                    column.FieldName = "TableCostG17";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.InterestRateFee:
                    column.Name = "clmG18";
                    column.FieldName = "TableCostG18";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.PenaltyPenalties:
                    column.Name = "clmG19";
                    column.FieldName = "TableCostG19";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.ValueConsumedServices:
                    column.Name = "clmG21";
                    column.FieldName = "TableCostG21";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.OtherDeductions:
                    column.Name = "clmG22";
                    column.FieldName = "TableCostG22";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.FinalPayment:
                    column.Name = "clmG23";
                    column.FieldName = "TableCostG23";
                    column.Width = 200;
                    break;
                case ChargesAndDeductionsType.VatUndefined:
                    column.Name = "clmEX11";
                    column.FieldName = "TableCostEX11";
                    column.Width = 200;
                    break;
            }
            // A type with no case here returns a column with no Name or FieldName.
            return column;
        }
		
        /// <summary>
        /// Adds one charge column to the end of the per-goods grid. UpdateGridTable calls it before
        /// appending the trailing "add" column.
        /// </summary>
        private void AddColumn(ChargesAndDeductionsType chargesAndDeductionsType, string currencyName)
        {
            var column = CreateColumn(chargesAndDeductionsType, currencyName);
            gridTable.Columns.Add(column);
        }
		
        /// <summary>
        /// Builds a total summary for one charge field. SummaryType Custom makes the grid call
        /// gridTable_CustomSummary instead of summing on its own. The "0.##" format shows at most
        /// two decimals without trailing zeros: 12.5 shows as "12.5", and 12 shows as "12". The
        /// field names must match CreateColumn and the if chains in gridTable_CustomSummary.
        /// </summary>
        private GridSummaryItem CreateTotalSummary(ChargesAndDeductionsType chargesAndDeductionsType)
        {
            var summaryColumn = new GridSummaryItem() { SummaryType = DevExpress.Data.SummaryItemType.Custom, DisplayFormat = "0.##" };
            switch (chargesAndDeductionsType)
            {
                case ChargesAndDeductionsType.ExciseTax:
                    summaryColumn.FieldName = "TableCostG13a";
                    break;
                case ChargesAndDeductionsType.Vat:
                    summaryColumn.FieldName = "TableCostG13b";
                    break;
                case ChargesAndDeductionsType.StateDuty:
                    summaryColumn.FieldName = "TableCostG14a";
                    break;
                case ChargesAndDeductionsType.CustomDuty:
                    summaryColumn.FieldName = "TableCostG14b";
                    break;
                case ChargesAndDeductionsType.AntidumpingDuty:
                    summaryColumn.FieldName = "TableCostG14v";
                    break;
                case ChargesAndDeductionsType.SpecialDuty:
                    summaryColumn.FieldName = "TableCostG14g";
                    break;
                case ChargesAndDeductionsType.CustomsFee:
                    summaryColumn.FieldName = "TableCostG15";
                    break;
                case ChargesAndDeductionsType.SpecialCommission:
                    summaryColumn.FieldName = "TableCostG16";
                    break;
                case ChargesAndDeductionsType.OtherCharges:
                    summaryColumn.FieldName = "TableCostG17";
                    break;
                case ChargesAndDeductionsType.InterestRateFee:
                    summaryColumn.FieldName = "TableCostG18";
                    break;
                case ChargesAndDeductionsType.PenaltyPenalties:
                    summaryColumn.FieldName = "TableCostG19";
                    break;
                case ChargesAndDeductionsType.ValueConsumedServices:
                    summaryColumn.FieldName = "TableCostG21";
                    break;
                case ChargesAndDeductionsType.OtherDeductions:
                    summaryColumn.FieldName = "TableCostG22";
                    break;
                case ChargesAndDeductionsType.FinalPayment:
                    summaryColumn.FieldName = "TableCostG23";
                    break;
                case ChargesAndDeductionsType.VatUndefined:
                    summaryColumn.FieldName = "TableCostEX11";
                    break;
            }
            return summaryColumn;
        }
		
        private void AddTotalSummary(ChargesAndDeductionsType chargesAndDeductionsType)
        {
            var summaryColumn = CreateTotalSummary(chargesAndDeductionsType);
            gridTable.TotalSummary.Add(summaryColumn);
        }
		
        /// <summary>
        /// Rebuilds the per-goods grid from DataSource. Columns after the first three are removed
        /// and recreated: one per cost whose allocation is Manually, then a trailing "add field"
        /// column. After that the column menu is reset and the rows are reloaded. BeginInit and
        /// EndInit batch the changes, and EndInit sits in finally so that the grid is not left in
        /// init mode if something throws.
        /// </summary>
        private void UpdateGridTable()
        {
            gridTable.BeginInit();
            try
            {
                gridTable.TotalSummary.Clear();
                // Walks backwards so that removing an item does not shift the indexes still to be
                // visited. With 7 columns it removes indexes 6, 5, 4 and 3, and keeps 0, 1 and 2.
                for (var i = gridTable.Columns.Count - 1; i > 2; i--)
                {
                    gridTable.Columns.RemoveAt(i);
                }

                // The currency dictionary is loaded here without a date, unlike the dated lookups
                // elsewhere in this control.
                IEnumerable<sprCurrencyRec> currencyList = AppData.Dictionarys.GetDictionary(12).List.Cast<sprCurrencyRec>();

                foreach (var item in DataSource.TotalCostList)
                {
                    if (item.AllocationAlgorithm == AllocationAlgorithm.Manually)
                    {
                        // The header shows the currency's dictionary name when its CodeLat matches
                        // the cost's code. Otherwise it shows the raw code.
                        var currency = currencyList.FirstOrDefault(a => a.CodeLat == item.CurrencyCode);
                        string currencyName = currency == null ? item.CurrencyCode : currency.Name;
                        AddColumn(item.ChargesAndDeductionsType, currencyName);
                        AddTotalSummary(item.ChargesAndDeductionsType);
                    }
                }

                // This column has no FieldName and no Tag, so it holds no data and cannot be
                // removed through the column menu. Its header template supplies the "add" control.
                var column = new GridColumn
                {
                    Name = "clmAddField",
                    HeaderTemplate = (System.Windows.DataTemplate)gridTable.FindResource("addColumnHeaderTemplate"),
                    Width = 140,
                    AllowResizing = DevExpress.Utils.DefaultBoolean.False
                };
                gridTable.Columns.Add(column);

                // The menu is rebuilt on every grid rebuild, which also creates a fresh
                // itemRemoveColumn.
                InitiGridTableMenu();
                gridTable.ItemsSource = DataSource.GetTableCostGoodyList();

            }
            finally
            {
                gridTable.EndInit();
            }
        }
		
        /// <summary>
        /// Only switching to tab index 1 rebuilds the cost table, and it does so on every visit, so
        /// changes made in other tabs show up. Button_Click switches to that tab through the same
        /// path.
        /// </summary>
        private void tabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            if (e.NewSelectedIndex == 1)
            {
                UpdateGridTable();
            }
        }
		
        private void view_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
        }
		
        /// <summary>
        /// In the first tab's grid, the value cell is locked for costs allocated Manually. Those
        /// costs are entered per goods item in the cost table, where UpdateGridTable gives each of
        /// them a column.
        /// </summary>
        private void view_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            if (e.Column != null && e.Column.Name == "clmValue")
            {
                var totalValue = e.Row as TotalValue;
                if (totalValue != null && totalValue.AllocationAlgorithm == AllocationAlgorithm.Manually)
                    e.Cancel = true;
            }
        }
		
        /// <summary>
        /// Computes the charge column totals. On Start, the slot for the field is reset. On
        /// Calculate, each row's value is added to its slot, and the running sum is handed to the
        /// grid as the total. Rows for total goods are skipped, so only ordinary and sub-goods rows
        /// are summed. For example, rows holding 10 and 5 plus a total-goods row holding 15 give
        /// 15. If every row is skipped, TotalValue is never assigned in Calculate.
        /// </summary>
        private void gridTable_CustomSummary(object sender, CustomSummaryEventArgs e)
        {
            var summaryItem = (GridSummaryItem)e.Item;
            if (e.IsTotalSummary)
            {
                if (e.SummaryProcess == CustomSummaryProcess.Start)
                {
                    if (summaryItem.FieldName == "TableCostG13a") summary[0] = 0;
                    if (summaryItem.FieldName == "TableCostG13b") summary[1] = 0;
                    if (summaryItem.FieldName == "TableCostG14a") summary[2] = 0;
                    if (summaryItem.FieldName == "TableCostG14b") summary[3] = 0;
                    if (summaryItem.FieldName == "TableCostG14v") summary[4] = 0;
                    if (summaryItem.FieldName == "TableCostG14g") summary[5] = 0;
                    if (summaryItem.FieldName == "TableCostG15") summary[6] = 0;
                    if (summaryItem.FieldName == "TableCostG16") summary[7] = 0;
                    if (summaryItem.FieldName == "TableCostG17") summary[8] = 0;
                    if (summaryItem.FieldName == "TableCostG18") summary[9] = 0;
                    if (summaryItem.FieldName == "TableCostG19") summary[10] = 0;
                    if (summaryItem.FieldName == "TableCostG21") summary[11] = 0;
                    if (summaryItem.FieldName == "TableCostG22") summary[12] = 0;
                    if (summaryItem.FieldName == "TableCostG23") summary[13] = 0;
                    if (summaryItem.FieldName == "TableCostEX11") summary[14] = 0;
                }
                if (e.SummaryProcess == CustomSummaryProcess.Calculate)
                {
                    var dataItem = gridTable.GetRow(e.RowHandle) as ITableCostGoody;
                    if (dataItem == null || dataItem.IsTotalGoody)
                        return;

                    // The cast assumes the charge fields hold decimal values.
                    var value = (decimal)e.FieldValue;
                    if (summaryItem.FieldName == "TableCostG13a") e.TotalValue = summary[0] += value;
                    if (summaryItem.FieldName == "TableCostG13b") e.TotalValue = summary[1] += value;
                    if (summaryItem.FieldName == "TableCostG14a") e.TotalValue = summary[2] += value;
                    if (summaryItem.FieldName == "TableCostG14b") e.TotalValue = summary[3] += value;
                    if (summaryItem.FieldName == "TableCostG14v") e.TotalValue = summary[4] += value;
                    if (summaryItem.FieldName == "TableCostG14g") e.TotalValue = summary[5] += value;
                    if (summaryItem.FieldName == "TableCostG15") e.TotalValue = summary[6] += value;
                    if (summaryItem.FieldName == "TableCostG16") e.TotalValue = summary[7] += value;
                    if (summaryItem.FieldName == "TableCostG17") e.TotalValue = summary[8] += value;
                    if (summaryItem.FieldName == "TableCostG18") e.TotalValue = summary[9] += value;
                    if (summaryItem.FieldName == "TableCostG19") e.TotalValue = summary[10] += value;
                    if (summaryItem.FieldName == "TableCostG21") e.TotalValue = summary[11] += value;
                    if (summaryItem.FieldName == "TableCostG22") e.TotalValue = summary[12] += value;
                    if (summaryItem.FieldName == "TableCostG23") e.TotalValue = summary[13] += value;
                    if (summaryItem.FieldName == "TableCostEX11") e.TotalValue = summary[14] += value;
                }
            }
        }
		
        /// <summary>
        /// Forces the charge totals to recompute right after each cell edit, instead of waiting for
        /// the grid to refresh them.
        /// </summary>
        private void viewTable_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            gridTable.UpdateTotalSummary();
        }
		
        /// <summary>
        /// Strips the grid's standard column menu of sorting, grouping, filtering, fixing, best-fit
        /// and chooser items, then adds a single "remove field" button with a delete icon. The list
        /// is cleared first, so that repeated rebuilds do not stack customizations.
        /// </summary>
        private void InitiGridTableMenu()
        {
            viewTable.ColumnMenuCustomizations.Clear();
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "BestFit" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "BestFitColumns" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearGrouping" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearGroupSummarySorting" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemFullCollapse" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemFullExpand" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupBox" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupColumn" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemGroupSummaryEditor" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "GroupInterval" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Day" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Month" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "None" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Smart" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Year" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortBySummary" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "UnboundExpressionEditor" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemUnGroupColumn" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ClearFilter" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemClearSorting" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemColumnChooser" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "FilterEditor" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Left" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "None" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "Right" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "FixedStyle" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "SearchPanel" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortAscending" });
            viewTable.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction() { ItemName = "ItemSortDescending" });
            itemRemoveColumn = new DevExpress.Xpf.Bars.BarButtonItem() { Name = "itemRemoveColumn", Content = "Удалить поле" };
            itemRemoveColumn.Glyph = new BitmapImage(new Uri("/Broker;component/Images/delete-16x16.png", UriKind.Relative));
            itemRemoveColumn.ItemClick += new DevExpress.Xpf.Bars.ItemClickEventHandler(itemRemoveColumn_ItemClick);
            viewTable.ColumnMenuCustomizations.Add(itemRemoveColumn);
        }
		
        /// <summary>
        /// Removes the charge column under the last opened column menu. Fixed columns have no Tag
        /// and are ignored. If the column's first total summary is a non-zero decimal, the user
        /// must confirm that entered costs will be cleared, and any answer other than Yes cancels.
        /// After removal, the charge type is handed to DataSource.SetDefaultValue.
        /// </summary>
        private void itemRemoveColumn_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (activeColumn != null && activeColumn.Tag != null)
            {
                if (activeColumn.TotalSummaries.Count > 0 && activeColumn.TotalSummaries[0].Value is decimal && (decimal)activeColumn.TotalSummaries[0].Value != 0)
                {
                    if(MessageBox.Show("Внесенные вами затраты будут обнулены! Продолжить?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;
                }
                var chargesAndDeductionsType = (ChargesAndDeductionsType)activeColumn.Tag;
                gridTable.Columns.Remove(activeColumn);
                DataSource.SetDefaultValue(chargesAndDeductionsType);
            }
        }
		
        /// <summary>
        /// Records which column the menu was opened on, and enables "remove field" only for tagged
        /// charge columns. This keeps the fixed columns and the "add" column from being removed.
        /// </summary>
        private void viewTable_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            if (e.MenuType == GridMenuType.Column)
            {
                activeColumn = (GridColumn)e.MenuInfo.Column;
                if (activeColumn == null || activeColumn.Tag == null)
                {
                    itemRemoveColumn.IsEnabled = false;
                }
                else
                {
                    itemRemoveColumn.IsEnabled = true;
                }
            }
        }
		
        /// <summary>
        /// Fills the popup with every cost not yet allocated Manually, one item per cost with its
        /// Tag set to the TotalValue. The other deduction, final payment, consumed services and
        /// undefined VAT types get a different background from the rest. Picking an item switches
        /// that cost to Manually and rebuilds the grid, which gives it a column. On the next open,
        /// that cost no longer appears in the popup.
        /// </summary>
        private void bAddColumn_Click(object sender, RoutedEventArgs e)
        {
            menuColumns.Items.Clear();
            foreach (var item in DataSource.TotalCostList.Where(a => a.AllocationAlgorithm != AllocationAlgorithm.Manually))
            {
                MenuItem item2 = new MenuItem();


                item2.Name = string.Format("item{0}", item.ChargesAndDeductionsType.ToString());
                // add header
                item2.Header = item.Name;
                // item Background
                item2.Background = item.ChargesAndDeductionsType == ChargesAndDeductionsType.OtherDeductions || item.ChargesAndDeductionsType == ChargesAndDeductionsType.FinalPayment || item.ChargesAndDeductionsType == ChargesAndDeductionsType.ValueConsumedServices || item.ChargesAndDeductionsType == ChargesAndDeductionsType.VatUndefined ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(225, 221, 255, 206))
                                        : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 206));
                item2.Tag = item;  // For easy identification
                item2.Click += (s, a) => {
                    var mi = (MenuItem)s;
                    var value = (TotalValue)mi.Tag;
                    value.AllocationAlgorithm = AllocationAlgorithm.Manually;
                    UpdateGridTable();
                };
                menuColumns.Items.Add(item2);
            }

            // The popup opens below the toggle button, which stays checked until the Closed
            // handler from the constructor clears it.
            menuColumns.PlacementTarget = bAddColumn;
            menuColumns.Placement = PlacementMode.Bottom;
            menuColumns.IsOpen = true;

            bAddColumn.IsChecked = true;
        }
		
        /// <summary>
        /// Keeps a reference to the toggle button for later use. It is enabled only if at least one
        /// cost can still be added, and this is worked out only when the button loads.
        /// </summary>
        private void bAddColumn_Loaded(object sender, RoutedEventArgs e)
        {
            bAddColumn = (ToggleButton)sender;
            if (DataSource != null)
            {
                bAddColumn.IsEnabled = DataSource.TotalCostList.Any(b => b.AllocationAlgorithm != AllocationAlgorithm.Manually);
            }
        }
		
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            tabControl.SelectedIndex = 1;
        }
		
        /// <summary>
        /// Makes total goods rows read-only in the cost table. Their values are not summed by
        /// gridTable_CustomSummary either.
        /// </summary>
        private void viewTable_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            var row = e.Row as ITableCostGoody;
            if (row != null)
            {
                if (row.IsTotalGoody)
                {
                    e.Cancel = true; 
                    return;
                }
            }
        }
		
        /// <summary>
        /// Delete sets every selected cell to 0, but only in tagged charge columns and only on rows
        /// that are not total goods. Other selected cells are left as they are. Each write goes
        /// through SetCellValue, so viewTable_CellValueChanged refreshes the totals.
        /// </summary>
        private void viewTable_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                var selectedCells = viewTable.GetSelectedCells();
                foreach (var cell in selectedCells)
                {
                    var dataItem = gridTable.GetRow(cell.RowHandle) as ITableCostGoody;
                    if (cell.Column.Tag != null && dataItem != null && !dataItem.IsTotalGoody)
                    {
                        gridTable.SetCellValue(cell.RowHandle, cell.Column, 0);
                    }

                }
            }
        }
		
        /// <summary>
        /// Opens the clear-graphs dialog with the GTD's top-level goods numbered 1 to n. Unlike
        /// button1_Click, sub-items are not added. A source that is not a GTD throws. After the
        /// modal dialog closes, DataSource is set to null and back so that the form shows the
        /// dialog's changes.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            var window = new ex10_g45g12g43_autoclear_window();
            var gtd = DataSource.MainObject as BrokerDataClasses.GTD;
            var goodyList = new BindingList<GTDGoody>();
            if (gtd != null)
            {
                
                for (int i = 0; i < gtd.Goodys.Count; i++)
                {
                    gtd.Goodys[i].GoodyNumForTable = (i + 1).ToString();
                    goodyList.Add(gtd.Goodys[i]);

                } 
            }
            else
            {
                throw new Exception("неверный тип приведения (значение пусто). BrokerDataClasses.ucTotalTableCosts ");
            }

            window.DataSource = goodyList;
            window.ShowDialog();
            var save = DataSource;
            DataSource = null;
            DataSource = save;
        }
		

        

        private void linkCurrencyCode_Click(object sender, RoutedEventArgs e)
        {
        }
		
        /// <summary>
        /// Opens dictionary 33, as of the document date, on the focused row of the Dts1 item grid.
        /// Nothing happens when no row is focused.
        /// </summary>
        private void linkDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            if(view_dts_6.FocusedRow != null)
            if (view_dts_6.FocusedRow != null)
            {
                DateTime date = GTDService.GetDocumentDate(fData);
                AppData.Dictionarys.GetDictionary(33, date).Exec(view_dts_6.FocusedRow, null);
            }
        }
		
        /// <summary>
        /// Sets DateTime.MinValue as the editor's null value, so that a date equal to MinValue is
        /// treated as empty.
        /// </summary>
        private void ePrDocumentDate_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DateEdit).NullValue = DateTime.MinValue;
        }
		
        /// <summary>
        /// Creates a new item tied to Dts1, appends it and focuses it, so that the user can start
        /// filling it in at once.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            var itemDts1 = new G6_item(DataSource.Dts1);
            DataSource.Dts1.List.Add(itemDts1);
            view_dts_6.FocusedRow = itemDts1;
        }
		
        /// <summary>
        /// Deletes the focused item after confirmation, then moves focus to the item before it, or
        /// to the first item when the deleted one was first. For example, deleting index 2 of 4
        /// focuses the new index 1. If the list becomes empty, a blank item is added and focused,
        /// so that at least one row always remains.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            var itemDts1 = grid_dts_6.GetFocusedRow() as G6_item;
            if (itemDts1 == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            var res = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                var indexDel = DataSource.Dts1.List.IndexOf(itemDts1);
                DataSource.Dts1.List.Remove(itemDts1);
                if (DataSource.Dts1.List.Count > 0) 
                    view_dts_6.FocusedRow = indexDel > 0 ? DataSource.Dts1.List[indexDel-1] : DataSource.Dts1.List[0];
                if (DataSource.Dts1.List.Count == 0)
                {
                    DataSource.Dts1.List.Add(new G6_item(DataSource.Dts1));
                    view_dts_6.FocusedRow = DataSource.Dts1.List[0];
                }
            }
        }
		
        /// <summary>
        /// Clears the whole list after confirmation and leaves one blank item focused. A focused
        /// row is still required before the question is asked, even though every row is removed.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var itemDts1 = grid_dts_6.GetFocusedRow() as G6_item;
            if (itemDts1 == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            var res = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                DataSource.Dts1.List.Clear();
                DataSource.Dts1.List.Add(new G6_item(DataSource.Dts1));
                view_dts_6.FocusedRow = DataSource.Dts1.List[0];
            }
        }
		
        /// <summary>
        /// Always shows the search panel for the grid control that raises this event.
        /// </summary>
        private void PART_GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            var gridControl = sender as DevExpress.Xpf.Grid.GridControl;
            if (gridControl != null) gridControl.View.ShowSearchPanelMode = ShowSearchPanelMode.Always;
        }
    }
}
