/*
 * Edits the cost totals of a customs declaration held in a TableCosts instance, inside a WPF user
 * control built on DevExpress grids. Assigning DataSource wires every editor to that TableCosts
 * through bindings built in code, fills the lookup combos, subscribes to its PropertyChanged, and
 * applies editability and sum highlighting. Most handlers then read fData or DataSource, so that
 * property must be set before the control loads or any button is used. The second tab shows a
 * per-goods table: UpdateGridTable rebuilds its extra columns from the totals marked for manual
 * allocation, and gridTable_CustomSummary computes the footer sums into the summary array.
 * Handlers that open modal dialogs afterwards assign null and then the same TableCosts to
 * DataSource, which forces all bindings to be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;

namespace Broker .R2 
{
    using GTD = BrokerDataClasses.GTD;

    /// <summary>
    /// Логика взаимодействия для ucTotalTableCosts_R2.xaml
    /// </summary>
    public partial class ucTotalTableCosts_R2 : System.Windows.Controls.UserControl 
    {
        /// <summary>
        /// Backing store for DataSource. Handlers read it directly, so they expect it to be
        /// non-null.
        /// </summary>
        TableCosts fData;

        /// <summary>
        /// Running footer totals for the per-goods table, one slot per charge field in the order
        /// Gr13_a through Gr24 (TableCostEX11 is slot 14). gridTable_CustomSummary zeroes a slot at
        /// Start and adds each row's value to it.
        /// </summary>
        decimal[] summary = new decimal[15];
        /// <summary>
        /// Popup reused by bAddColumn_Click and refilled on every click. Its Closed handler in the
        /// constructor unchecks the toggle button.
        /// </summary>
        readonly System.Windows.Controls.ContextMenu menuColumns = new System.Windows.Controls.ContextMenu();

        /// <summary>
        /// Column whose header menu was opened last. viewTable_ShowGridMenu sets it and
        /// itemRemoveColumn_ItemClick reads it.
        /// </summary>
        GridColumn activeColumn;
        /// <summary>
        /// Remove-column menu item. Each InitiGridTableMenu call creates a new one.
        /// </summary>
        BarButtonItem itemRemoveColumn;

        /// <summary>
        /// Toggle button taken from the sender of its own Loaded event, so it stays null until that
        /// event fires.
        /// </summary>
        private System.Windows.Controls.Primitives.ToggleButton bAddColumn;

        public ucTotalTableCosts_R2()
        {
            // Must run before the subscriptions below, because it creates tabControl.
            InitializeComponent();

            // Switching tabs is what triggers the per-goods table rebuild.
            tabControl.SelectionChanged += new DevExpress.Xpf.Core.TabControlSelectionChangedEventHandler(tabControl_SelectionChanged);

            menuColumns.Closed += new System.Windows.RoutedEventHandler((s, a) => {
                // The null check covers the menu closing before bAddColumn_Loaded has stored the
                // button.
                if (bAddColumn != null) bAddColumn.IsChecked = false;
            });
        }


        /// <summary>
        /// Assigning a different TableCosts rebuilds every binding and combo. Assigning the
        /// instance already held returns at once, which is why callers assign null first to force a
        /// refresh. Assigning null only stores null; bindings and subscriptions made earlier stay
        /// as they are.
        /// </summary>
        public TableCosts DataSource
        {
            get { return fData; }
            set
            {
                // This is a reference comparison, so the same instance does no work at all.
                if (fData == value) return;
                fData = value;

                if (fData != null)
                {
                    Binding b;

                    // MainObject may also be a KTS2, as button1_Click shows; gtd is null in that
                    // case.
                    GTD gtd = fData.MainObject as GTD;

                    // button3 is configured only for a GTD dated on or after a fixed cutoff.
                    // Otherwise its visibility and caption keep whatever they held before.
                    if (gtd != null && gtd.gA.Date >= new DateTime(2017, 4, 1))
                    {
                        // When IsG12Clear is true, the button takes the user control's own
                        // Visibility value rather than a constant, so it is hidden whenever the
                        // control itself is.
                        bool showButton = gtd.IsG12Clear();
                        button3.Visibility = showButton ? Visibility : System.Windows.Visibility.Collapsed;
                        // Export declarations get a caption naming two boxes; every other
                        // direction gets one naming three.
                        button3.Content = gtd.Regime.Direction == Direction.Export ? "Очищать графы 45,12" : "Очищать графы 45,12,43";
                    }

                    // Regim is taken from the GTD regime only when the main object is a GTD; for
                    // any other main object it is left as it is.
                    if (fData.Regim == Direction.None && gtd != null)
                        fData.Regim = gtd.Regime.Direction;

                    // Rate is display-only, hence OneWay into a TextBlock.
                    b = new Binding("Rate");
                    b.Source = fData;
                    b.Mode = BindingMode.OneWay;
                    txtRate.SetBinding(TextBlock.TextProperty, b);

                    b = new Binding("TotalWeightBrutto");
                    b.Source = fData;
                    b.Mode = BindingMode.TwoWay;
                    eTotalWeightBrutto.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    b = new Binding("TotalWeightNetto");
                    b.Source = fData;
                    b.Mode = BindingMode.TwoWay;
                    eTotalWeightNetto.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    // The PropertyChanged trigger pushes the mode to fData as soon as an item is
                    // picked. That raises fData_PropertyChanged, which re-applies field
                    // editability immediately.
                    b = new Binding("CalcCostMode");
                    b.Source = fData;
                    b.Mode = BindingMode.TwoWay;
                    b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    cbCalcCostMode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                    b = new Binding("Code");
                    // The source is the Currency object itself rather than a path from fData, so
                    // this binding stays on the instance present at this moment.
                    b.Source = fData.TotalInvoiceValue.Currency;
                    b.Mode = BindingMode.TwoWay;
                    eInvoiceCurrencyCode.SetBinding(System.Windows.Controls.TextBox.TextProperty, b);

                    b = new Binding("Count");
                    b.Source = fData.TotalInvoiceValue;
                    b.Mode = BindingMode.TwoWay;
                    eTotalInvoiceInCurrency.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    b = new Binding("TotalInvoiceValueTenge");
                    b.Source = fData;
                    b.Mode = BindingMode.TwoWay;
                    eTotalInvoiceTenge.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    // A computed value, shown OneWay only.
                    b = new Binding("TotalCustomsInCurrency");
                    b.Source = fData;
                    b.Mode = BindingMode.OneWay;
                    b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    eTotalCustomsInCurrency.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    b = new Binding("TotalCustomsValue");
                    b.Source = fData;
                    b.Mode = BindingMode.TwoWay;
                    eTotalCustomsTenge.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    // The Sum* values are read-only totals computed by fData. HiglightSumGTD
                    // compares them against the Total* values.
                    b = new Binding("SumCustomsValue");
                    b.Source = fData;
                    b.Mode = BindingMode.OneWay;
                    eSumCustomsValue.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    b = new Binding("SumInvoiceValue");
                    b.Source = fData;
                    b.Mode = BindingMode.OneWay;
                    eSumInvoiceValue.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    b = new Binding("SumWeightBrutto");
                    b.Source = fData;
                    b.Mode = BindingMode.OneWay;
                    eSumWeightBrutto.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    b = new Binding("SumWeightNetto");
                    b.Source = fData;
                    b.Mode = BindingMode.OneWay;
                    eSumWeightNetto.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    b = new Binding("DTSPlaceName");
                    b.Source = fData;
                    b.Mode = BindingMode.TwoWay;
                    eDTSPlaceName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                    b = new Binding("SumChargesAndDeductions");
                    b.Source = fData;
                    b.Mode = BindingMode.OneWay;
                    eSumChargesAndDeductions.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    b = new Binding("SumStatChargesAndDeductions");
                    b.Source = fData;
                    b.Mode = BindingMode.TwoWay;
                    eSumStatChargesAndDeductions.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    b = new Binding("SumStatWeight");
                    b.Source = fData;
                    b.Mode = BindingMode.TwoWay;
                    eSumStatWeight.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    b = new Binding("TotalSumStatChargesAndDeductions");
                    b.Source = fData;
                    b.Mode = BindingMode.OneWay;
                    eTotalSumStatChargesAndDeductions.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                    // The totals grid lists TotalCostList. The per-goods table on the second tab
                    // gets its rows later, in UpdateGridTable.
                    grid.ItemsSource = fData.TotalCostList;

                    // The header wording depends on whether the declaration is a KTS.
                    if (fData.IsKTS)
                        tb_sum_header.Text = "СУММА ГРАФ ПО КТС";
                    else
                        tb_sum_header.Text = "СУММА ГРАФ ПО ДТ";

                    // Dictionary entries depend on the document date. GetDocumentDate derives it
                    // from fData, and the other dictionary lookups in this control derive it the
                    // same way.
                    DateTime documentDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(fData);
                    cbCurrencyCode.ItemsSource = BrokerDataClasses.AppData.Dictionarys.GetDictionary(12, documentDate).List;

                    #region Заполняем бинды и комбобоксы
                    cbCalcCostMode.ValueMember = "Code";
                    cbCalcCostMode.DisplayMember = "Name";
                    // The calc-mode list is built differently depending on IsKTS.
                    cbCalcCostMode.ItemsSource = new sprCalcCostMode(fData.IsKTS);

                    cbAllocationAlgorithm.ValueMember = "Code";
                    cbAllocationAlgorithm.DisplayMember = "Name";
                    cbAllocationAlgorithm.ItemsSource = new sprAllocationAlgorithm();
                    #endregion

                    // Subscribed before the two calls below, which apply the current state once.
                    // Later changes arrive through fData_PropertyChanged.
                    fData.PropertyChanged += new PropertyChangedEventHandler(fData_PropertyChanged);
                    SetEnabledTotalCustoms();
                    HiglightSumGTD(fData);

                    // UnhandledCurrencyChanged is the method that detaches this handler.
                    fData.TotalInvoiceValue.Currency.PropertyChanged += new PropertyChangedEventHandler(Currency_PropertyChanged); 



                    // Recalculation controls are enabled and the calculation warning is hidden on
                    // every assignment.
                    cbCalcCostMode.IsEnabled = true;
                    bRecalc.IsEnabled = true;

                    tbWarningCalc.Visibility = Visibility.Hidden;

                    // The Dts1 editors bind through DataContext instead of through bindings built
                    // in code.
                    tabDts1.DataContext = fData.Dts1;
                    // DTS change handling is turned off while UpdateBinding runs and turned back
                    // on in finally, so an exception in UpdateBinding cannot leave it off.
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
        /// Detaches the Currency handler. A freshly built delegate removes the earlier one because
        /// delegates with the same target and method compare equal. Requires fData to be non-null.
        /// </summary>
        public void UnhandledCurrencyChanged()
        {
            fData.TotalInvoiceValue.Currency.PropertyChanged -= new PropertyChangedEventHandler(Currency_PropertyChanged);
        }

        void Currency_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Warns when the invoice currency's rate date is not the declaration date. KZT is skipped,
        /// and so is any currency missing from CurrencyList, without a message. Only calendar days
        /// are compared, so a rate stamped at 10:00 on the document's day passes.
        /// </summary>
        private void CheckRateOnDate(string currencyCode, DateTime date)
        {
            if (currencyCode == "KZT")
                return;
            if (!fData.CurrencyList.CurrencyExists(currencyCode))
                return;
            CurrencyInfo info = fData.CurrencyList.GetCurrencyInfo(currencyCode);
            if (!info.Date.Date.Equals(date.Date))
            {
                // Placeholders: {0} is the currency name, {1} the rate date, {2} the document date
                // and {3} RateForEd. Both dates are formatted as dd.MM.yyyy.
                string msg = "Дата курса валюты \"{0}\" не соответствует дате заполнения декларации!\r\nДата курса \"{0}\": {1} ({3})\r\nДата заполнения: {2}";
                System.Windows.MessageBox.Show(
                    string.Format(msg, info.NameCurrency, info.Date.ToString("dd.MM.yyyy"), date.ToString("dd.MM.yyyy"), info.RateForEd),
                    "Внимание!",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning
                    );
            }
        }


        /// <summary>
        /// Re-evaluates the red highlighting when any total, sum or weight on fData changes, and
        /// re-applies editability when CalcCostMode changes. All other properties are ignored.
        /// </summary>
        void fData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "TotalInvoiceValue":
                case "TotalInvoiceValueTenge":
                case "TotalCustomsValue":
                case "TotalWeightBrutto":
                case "TotalWeightNetto":
                case "SumInvoiceValue":
                case "SumCustomsValue":
                case "SumWeightBrutto":
                case "SumWeightNetto":
                case "TotalG25a":
                case "VerificationCustomsValueTenge":
                    HiglightSumGTD(fData);
                    break;
                case "CalcCostMode":
                    SetEnabledTotalCustoms();
                    break;
            }
        }

        /// <summary>
        /// Sets style and read-only state of the three total editors from CalcCostMode.
        /// ValueIsDistributedByQualifier leaves all three editable. CustomsByBroker locks only the
        /// customs value in tenge. InValute locks both invoice fields and leaves the customs value
        /// editable. Any other mode leaves the editors as they were.
        /// </summary>
        private void SetEnabledTotalCustoms()
        {
            // Reads through DataSource, so this must not run while fData is null.
            switch (DataSource.CalcCostMode)
            {
                case CalcCostMode.ValueIsDistributedByQualifier:
                    // FindResource throws if the style key is not found anywhere in the resource
                    // lookup chain.
                    eTotalCustomsTenge.Style = (Style)FindResource("GTDTextEdit");
                    eTotalCustomsTenge.IsReadOnly = false;

                    eTotalInvoiceTenge.Style = (Style)FindResource("GTDTextEdit");
                    eTotalInvoiceTenge.IsReadOnly = false;

                    eTotalInvoiceInCurrency.Style = (Style)FindResource("GTDTextEdit");
                    eTotalInvoiceInCurrency.IsReadOnly = false;
                    break;
                case CalcCostMode.CustomsByBroker:
                    eTotalCustomsTenge.Style = (Style)FindResource("NumericEditDisable");
                    eTotalCustomsTenge.IsReadOnly = true;

                    eTotalInvoiceTenge.Style = (Style)FindResource("GTDTextEdit");
                    eTotalInvoiceTenge.IsReadOnly = false;

                    eTotalInvoiceInCurrency.Style = (Style)FindResource("GTDTextEdit");
                    eTotalInvoiceInCurrency.IsReadOnly = false;
                    break;
                case CalcCostMode.InValute:
                    eTotalCustomsTenge.Style = (Style)FindResource("GTDTextEdit");
                    eTotalCustomsTenge.IsReadOnly = false;

                    eTotalInvoiceTenge.Style = (Style)FindResource("NumericEditDisable");
                    eTotalInvoiceTenge.IsReadOnly = true;

                    eTotalInvoiceInCurrency.Style = (Style)FindResource("NumericEditDisable");
                    eTotalInvoiceInCurrency.IsReadOnly = true;
                    break;
            }

        }

        /// <summary>
        /// Paints a sum red when it differs from its total by any amount, and black when they are
        /// equal. Example: TotalWeightNetto 120.5 and SumWeightNetto 120.49 differ by 0.01, which
        /// is above zero, so eSumWeightNetto turns red.
        /// </summary>
        private void HiglightSumGTD(TableCosts tableCosts)
        {
            // The invoice check compares against TotalInvoiceValue.Count, the amount held in the
            // invoice currency.
            eSumInvoiceValue.Foreground = Math.Abs(tableCosts.TotalInvoiceValue.Count - tableCosts.SumInvoiceValue) > 0M ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;
            eSumCustomsValue.Foreground = Math.Abs(tableCosts.TotalCustomsValue - tableCosts.SumCustomsValue) > 0M ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;
            eSumWeightBrutto.Foreground = Math.Abs(tableCosts.TotalWeightBrutto - tableCosts.SumWeightBrutto) > 0M ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;
            eSumWeightNetto.Foreground = Math.Abs(tableCosts.TotalWeightNetto - tableCosts.SumWeightNetto) > 0M ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;
        }

        /// <summary>
        /// Enter calls Utils.RefreshBinding on the sender and then moves focus to the next control,
        /// so Enter acts like Tab after the value is handled.
        /// </summary>
        private void ClassKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && System.Windows.Input.Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                (System.Windows.Input.Keyboard.FocusedElement as System.Windows.UIElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Enter in the totals grid moves to the next row through the DevExpress MoveNextRow
        /// command, called with no parameter and no target.
        /// </summary>
        private void Grid_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
                DevExpress.Xpf.Grid.GridCommands.MoveNextRow.Execute(null, null);
        }

        private void cbCalcCostMode_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                (sender as System.Windows.UIElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                // Marking Enter as handled stops the combo box from processing it after focus has
                // already moved.
                e.Handled = true;
            }

        }

        /// <summary>
        /// Exec opens dictionary 12 for the invoice currency object. Focus moves on to the amount
        /// in currency only when Exec returns true.
        /// </summary>
        private void linkInvoiceCurrency_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DateTime documentDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(12, documentDate).Exec(fData.TotalInvoiceValue.Currency))
                eTotalInvoiceInCurrency.Focus();
        }

        private void view_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// At run time, checks the invoice currency's rate date against the document date and
        /// focuses the currency code box. In the designer it returns early. fData must already be
        /// assigned when the control loads.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            DateTime documentDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            CheckRateOnDate(fData.TotalInvoiceValue.Currency.Code, documentDate);

            eInvoiceCurrencyCode.Focus();
        }

        private void eTotalInvoiceInCurrency_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void digitalEdit_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void digitalEdit_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void PART_Editor_Spin(object sender, DevExpress.Xpf.Editors.SpinEventArgs e)
        {
            // Every spin event is marked handled, which keeps the editor from applying it.
            e.Handled = true;
        }

        private void bCurrencyRates_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataSource.OpenCurrencyList();
        }

        /// <summary>
        /// TableCosts.RecalcGoodys does the recalculation; the cast targets the type DataSource
        /// already has.
        /// </summary>
        private void bRecalc_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (DataSource as TableCosts).RecalcGoodys();
        }

        /// <summary>
        /// Lists the goods in a flat BindingList for the GratisDelivery dialog. Each top-level
        /// goods item is numbered by its position. A goods item with IsTotalGoody is followed by
        /// the ListGoodys entries whose TotalGoodyID equals its ID, numbered as an indented i.j.
        /// Example: a plain item 1 and an item 2 with two parts give "1", "2", "   2.1", "   2.2".
        /// </summary>
        private void button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GratisDelivery win = new GratisDelivery();
            GTD gtd = DataSource.MainObject as GTD;
            BrokerDataClasses.KTS.KTS2 kts = DataSource.MainObject as BrokerDataClasses.KTS.KTS2;

            BindingList<GTDGoody> list = new BindingList<GTDGoody>();
            if (gtd != null)
            {
                for (int i = 0; i < gtd.Goodys.Count; i++)
                {
                    gtd.Goodys[i].GoodyNumForTable = (i + 1).ToString();
                    list.Add(gtd.Goodys[i]);

                    if (gtd.Goodys[i].IsTotalGoody)
                    {
                        int j = 0;
                        // Where is deferred and enumerated immediately by the foreach while i
                        // still holds the current index, so the lambda filters for the right goods
                        // item.
                        var res = gtd.ListGoodys.Where(t => t.TotalGoodyID.Equals(gtd.Goodys[i].ID));

                        foreach (var item in res)
                        {
                            j++;
                            // GoodyNumForTable is written onto the goods objects themselves, so
                            // the numbers remain on them after the dialog closes.
                            item.GoodyNumForTable = string.Format("   {0}.{1}", i + 1, j);
                            list.Add(item);
                        }
                    }
                }
            }
            else if (kts != null)
            {
                // Same numbering as the GTD branch, applied to the goods of a KTS2.
                for (int i = 0; i < kts.Goodys.Count; i++)
                {
                    kts.Goodys[i].GoodyNumForTable = (i + 1).ToString();
                    list.Add(kts.Goodys[i]);

                    if (kts.Goodys[i].IsTotalGoody)
                    {
                        int j = 0;
                        var res = kts.ListGoodys.Where(t => t.TotalGoodyID.Equals(kts.Goodys[i].ID));

                        foreach (var item in res)
                        {
                            j++;
                            item.GoodyNumForTable = string.Format("   {0}.{1}", i + 1, j);
                            list.Add(item);
                        }
                    }
                }
            }
            else
            {
                // Reached when MainObject is neither a GTD nor a KTS2; no dialog opens.
                throw new Exception("неверный тип приведения (значение пусто). BrokerDataClasses.ucTotalTableCosts ");
            }

            win.DataSource = list;  
            // ShowDialog blocks until the dialog closes, so the refresh below runs only
            // afterwards.
            win.ShowDialog();

            // Re-assigning through null makes the setter run again, since assigning the held
            // instance returns early. Bindings and combos then show what the dialog changed.
            TableCosts dataSource = DataSource;
            DataSource = null;
            DataSource = dataSource;
        }

        /// <summary>
        /// Resets the totals through ResetByG42, refreshes all bindings, and then recalculates the
        /// goods through the same handler as the recalc button. The recalculation therefore works
        /// on the already reset data.
        /// </summary>
        private void button2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataSource.ResetByG42();
            TableCosts dataSource = DataSource;
            DataSource = null;
            DataSource = dataSource;
            bRecalc_Click(sender, e);
        }

        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void view_InvalidRowException(object sender, DevExpress.Xpf.Grid.InvalidRowExceptionEventArgs e)
        {
        }

        private void bRecalcStatisticalCosts_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Statistical costs are computed by TableCosts itself; the bindings for the
            // statistical fields show the result.
            fData.CalcStatisticalCost();
        }

        /// <summary>
        /// Builds a per-goods table column for one charge type. The type goes into Tag, which marks
        /// the column as removable in viewTable_ShowGridMenu and as clearable with Delete in
        /// viewTable_PreviewKeyDown. The header is the enum description followed by the currency
        /// name in parentheses.
        /// </summary>
        private DevExpress.Xpf.Grid.GridColumn CreateColumn(ChargesAndDeductionsType chargesAndDeductionsType, string currencyName)
        {
            DevExpress.Xpf.Grid.GridColumn clm = new DevExpress.Xpf.Grid.GridColumn();
            // The header template comes from gridTable's resources; the cell template comes from
            // the control's resources.
            clm.HeaderTemplate = (System.Windows.DataTemplate)gridTable.FindResource("wrapHeaderTemplate");
            clm.CellTemplate = (System.Windows.DataTemplate)FindResource("NumericTextEdit_White");
            clm.Tag = chargesAndDeductionsType;
            clm.Header = EnumHelper.GetEnumDescription(chargesAndDeductionsType) + " (" + currencyName + ")";

            // Gr24 maps to the EX11 name and field. A type not listed here gets no Name and no
            // FieldName.
            switch (chargesAndDeductionsType)
            {
                case ChargesAndDeductionsType.Gr13_a:
                    clm.Name = "clmG13a";
                    clm.FieldName = "TableCostG13a";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr13_b:
                    clm.Name = "clmG13b";
                    clm.FieldName = "TableCostG13b";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr14_a:
                    clm.Name = "clmG14a";
                    clm.FieldName = "TableCostG14a";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr14_b:
                    clm.Name = "clmG14b";
                    clm.FieldName = "TableCostG14b";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr14_v:
                    clm.Name = "clmG14v";
                    clm.FieldName = "TableCostG14v";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr14_g:
                    clm.Name = "clmG14g";
                    clm.FieldName = "TableCostG14g";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr15:
                    clm.Name = "clmG15";
                    clm.FieldName = "TableCostG15";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr16:
                    clm.Name = "clmG16";
                    clm.FieldName = "TableCostG16";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr17:
                    clm.Name = "clmG17";
                    clm.FieldName = "TableCostG17";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr18:
                    clm.Name = "clmG18";
                    clm.FieldName = "TableCostG18";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr19:
                    clm.Name = "clmG19";
                    clm.FieldName = "TableCostG19";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr21:
                    clm.Name = "clmG21";
                    clm.FieldName = "TableCostG21";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr22:
                    clm.Name = "clmG22";
                    clm.FieldName = "TableCostG22";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr23:
                    clm.Name = "clmG23";
                    clm.FieldName = "TableCostG23";
                    clm.Width = 200;
                    break;
                case ChargesAndDeductionsType.Gr24:
                    clm.Name = "clmEX11";
                    clm.FieldName = "TableCostEX11";
                    clm.Width = 200;
                    break;
            }

            return clm;
        }

        private void AddColumn(ChargesAndDeductionsType chargesAndDeductionsType, string currencyName)
        {
            DevExpress.Xpf.Grid.GridColumn clm = CreateColumn(chargesAndDeductionsType, currencyName);

            gridTable.Columns.Add(clm);
        }

        /// <summary>
        /// Builds the footer item for the same field a CreateColumn column uses. The field names
        /// here, in CreateColumn and in gridTable_CustomSummary must match for a footer value to
        /// appear.
        /// </summary>
        private DevExpress.Xpf.Grid.GridSummaryItem CreateTotalSummary(ChargesAndDeductionsType chargesAndDeductionsType)
        {
            DevExpress.Xpf.Grid.GridSummaryItem s = new DevExpress.Xpf.Grid.GridSummaryItem();

            // Custom hands the arithmetic to gridTable_CustomSummary. The format "0.##" shows at
            // most two decimals, so 12.5 displays as 12.5 and 3 as 3.
            s.SummaryType = DevExpress.Data.SummaryItemType.Custom;
            s.DisplayFormat = "0.##";

            switch (chargesAndDeductionsType)
            {
                case ChargesAndDeductionsType.Gr13_a:
                    s.FieldName = "TableCostG13a";
                    break;
                case ChargesAndDeductionsType.Gr13_b:
                    s.FieldName = "TableCostG13b";
                    break;
                case ChargesAndDeductionsType.Gr14_a:
                    s.FieldName = "TableCostG14a";
                    break;
                case ChargesAndDeductionsType.Gr14_b:
                    s.FieldName = "TableCostG14b";
                    break;
                case ChargesAndDeductionsType.Gr14_v:
                    s.FieldName = "TableCostG14v";
                    break;
                case ChargesAndDeductionsType.Gr14_g:
                    s.FieldName = "TableCostG14g";
                    break;
                case ChargesAndDeductionsType.Gr15:
                    s.FieldName = "TableCostG15";
                    break;
                case ChargesAndDeductionsType.Gr16:
                    s.FieldName = "TableCostG16";
                    break;
                case ChargesAndDeductionsType.Gr17:
                    s.FieldName = "TableCostG17";
                    break;
                case ChargesAndDeductionsType.Gr18:
                    s.FieldName = "TableCostG18";
                    break;
                case ChargesAndDeductionsType.Gr19:
                    s.FieldName = "TableCostG19";
                    break;
                case ChargesAndDeductionsType.Gr21:
                    s.FieldName = "TableCostG21";
                    break;
                case ChargesAndDeductionsType.Gr22:
                    s.FieldName = "TableCostG22";
                    break;
                case ChargesAndDeductionsType.Gr23:
                    s.FieldName = "TableCostG23";
                    break;
                case ChargesAndDeductionsType.Gr24:
                    s.FieldName = "TableCostEX11";
                    break;

            }

            return s;
        }

        private void AddTotalSummary(ChargesAndDeductionsType chargesAndDeductionsType)
        {
            DevExpress.Xpf.Grid.GridSummaryItem s = CreateTotalSummary(chargesAndDeductionsType);

            gridTable.TotalSummary.Add(s);
        }

        /// <summary>
        /// Rebuilds the per-goods table. It keeps the first three columns, adds one column and
        /// footer item per total with ManualAllocation, appends the add-field column, resets the
        /// column menu and reloads the rows. BeginInit and EndInit in try/finally batch the changes
        /// and always close the batch.
        /// </summary>
        private void UpdateGridTable()
        {
            gridTable.BeginInit();
            try
            {
                gridTable.TotalSummary.Clear();
                // Removal runs from the end down to index 3, so RemoveAt never shifts a column
                // still to be visited. With 6 columns it removes 5, 4 and 3, leaving 0 to 2.
                for (int i = gridTable.Columns.Count - 1; i > 2; i--)
                    gridTable.Columns.RemoveAt(i);

                // This lookup of dictionary 12 passes no document date, unlike the one in the
                // DataSource setter.
                var currencyList = AppData.Dictionarys.GetDictionary(12).List.Cast<BrokerDataClasses.Spr.sprCurrencyRec>();

                foreach (var total in DataSource.TotalCostList)
                {
                    if (total.AllocationAlgorithm == AllocationAlgorithm.ManualAllocation)
                    {
                        // The header shows the currency's Name when its CodeLat matches; otherwise
                        // it shows the raw code in the parentheses.
                        var currency = currencyList.FirstOrDefault(a => a.CodeLat == total.CurrencyCode);
                        var currencyName = currency == null ? total.CurrencyCode : currency.Name;
                        AddColumn(total.ChargesAndDeductionsType, currencyName);
                        AddTotalSummary(total.ChargesAndDeductionsType);
                    }
                }

                // The trailing column carries the add-column header template. It has no Tag, so it
                // can neither be removed nor cleared with Delete.
                DevExpress.Xpf.Grid.GridColumn clmAddField = new DevExpress.Xpf.Grid.GridColumn();
                clmAddField.Name = "clmAddField";
                clmAddField.HeaderTemplate = (System.Windows.DataTemplate)gridTable.FindResource("addColumnHeaderTemplate");
                clmAddField.Width = 140;
                clmAddField.AllowResizing = DevExpress.Utils.DefaultBoolean.False;
                gridTable.Columns.Add(clmAddField);


                InitiGridTableMenu();

                // Rows are assigned last, after all columns and footer items exist.
                gridTable.ItemsSource = DataSource.GetTableCostGoodyList();
            }
            finally
            {
                gridTable.EndInit();
            }
        }

        /// <summary>
        /// Selecting the second tab (index 1) rebuilds the table, so each time it opens it reflects
        /// allocation changes made on the first tab.
        /// </summary>
        private void tabControl_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            if (e.NewSelectedIndex == 1)
            {
                UpdateGridTable();
            }
        }

        /// <summary>
        /// In the totals grid, the clmValue cell of a total with ManualAllocation cannot be edited.
        /// Its amounts are entered per goods item in the column that UpdateGridTable adds for it.
        /// </summary>
        private void view_ShowingEditor(object sender, DevExpress.Xpf.Grid.ShowingEditorEventArgs e)
        {
            if (e.Column != null && e.Column.Name == "clmValue")
            {
                TotalValue row = e.Row as TotalValue;

                if (row != null && row.AllocationAlgorithm == AllocationAlgorithm.ManualAllocation)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Computes footer sums for the charge columns. At Start the slot for the item's field is
        /// zeroed. At Calculate the row's value is added unless the row is missing or flagged
        /// IsTotalGoody, and the running value becomes the total. Example: rows of 10 and 5 plus a
        /// total row of 15 give 15. A field name not listed leaves TotalValue unset.
        /// </summary>
        private void gridTable_CustomSummary(object sender, DevExpress.Data.CustomSummaryEventArgs e)
        {
            var item = (DevExpress.Xpf.Grid.GridSummaryItem)e.Item;

            if (e.IsTotalSummary)
            {
                if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Start)
                {
                    if (item.FieldName == "TableCostG13a")
                        summary[0] = 0;
                    if (item.FieldName == "TableCostG13b")
                        summary[1] = 0;
                    if (item.FieldName == "TableCostG14a")
                        summary[2] = 0;
                    if (item.FieldName == "TableCostG14b")
                        summary[3] = 0;
                    if (item.FieldName == "TableCostG14v")
                        summary[4] = 0;
                    if (item.FieldName == "TableCostG14g")
                        summary[5] = 0;
                    if (item.FieldName == "TableCostG15")
                        summary[6] = 0;
                    if (item.FieldName == "TableCostG16")
                        summary[7] = 0;
                    if (item.FieldName == "TableCostG17")
                        summary[8] = 0;
                    if (item.FieldName == "TableCostG18")
                        summary[9] = 0;
                    if (item.FieldName == "TableCostG19")
                        summary[10] = 0;
                    if (item.FieldName == "TableCostG21")
                        summary[11] = 0;
                    if (item.FieldName == "TableCostG22")
                        summary[12] = 0;
                    if (item.FieldName == "TableCostG23")
                        summary[13] = 0;
                    if (item.FieldName == "TableCostEX11")
                        summary[14] = 0;
                }
                if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Calculate)
                {
                    // The row is fetched by handle from gridTable, because the event supplies only
                    // the handle and the field value.
                    ITableCostGoody data = gridTable.GetRow(e.RowHandle) as ITableCostGoody;

                    if (data == null || data.IsTotalGoody)
                    {
                        return;
                    }

                    // FieldValue is cast to decimal, so the charge properties are expected to hold
                    // decimals.
                    decimal fieldValue = (decimal)e.FieldValue;

                    if (item.FieldName == "TableCostG13a")
                        e.TotalValue = (summary[0] += fieldValue);
                    if (item.FieldName == "TableCostG13b")
                        e.TotalValue = (summary[1] += fieldValue);
                    if (item.FieldName == "TableCostG14a")
                        e.TotalValue = (summary[2] += fieldValue);
                    if (item.FieldName == "TableCostG14b")
                        e.TotalValue = (summary[3] += fieldValue);
                    if (item.FieldName == "TableCostG14v")
                        e.TotalValue = (summary[4] += fieldValue);
                    if (item.FieldName == "TableCostG14g")
                        e.TotalValue = (summary[5] += fieldValue);
                    if (item.FieldName == "TableCostG15")
                        e.TotalValue = (summary[6] += fieldValue);
                    if (item.FieldName == "TableCostG16")
                        e.TotalValue = (summary[7] += fieldValue);
                    if (item.FieldName == "TableCostG17")
                        e.TotalValue = (summary[8] += fieldValue);
                    if (item.FieldName == "TableCostG18")
                        e.TotalValue = (summary[9] += fieldValue);
                    if (item.FieldName == "TableCostG19")
                        e.TotalValue = (summary[10] += fieldValue);
                    if (item.FieldName == "TableCostG21")
                        e.TotalValue = (summary[11] += fieldValue);
                    if (item.FieldName == "TableCostG22")
                        e.TotalValue = (summary[12] += fieldValue);
                    if (item.FieldName == "TableCostG23")
                        e.TotalValue = (summary[13] += fieldValue);
                    if (item.FieldName == "TableCostEX11")
                        e.TotalValue = (summary[14] += fieldValue);
                }
            }
        }

        /// <summary>
        /// Any edit recomputes the footer sums at once.
        /// </summary>
        private void viewTable_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            gridTable.UpdateTotalSummary();
        }


        /// <summary>
        /// Called on every table rebuild. Clearing first keeps the removals and the remove item
        /// from piling up. It strips grouping, sorting, filtering, fixing, best-fit and search
        /// items from the column header menu, then adds a "remove field" item.
        /// </summary>
        private void InitiGridTableMenu()
        {
            viewTable.ColumnMenuCustomizations.Clear();

            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "BestFit" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "BestFitColumns" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemClearGrouping" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemClearGroupSummarySorting" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemFullCollapse" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemFullExpand" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemGroupBox" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemGroupColumn" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemGroupSummaryEditor" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "GroupInterval" }); // Выбор типа группировки дат
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "Day" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "Month" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "None" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "Smart" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "Year" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemSortBySummary" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "UnboundExpressionEditor" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemUnGroupColumn" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ClearFilter" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemClearSorting" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemColumnChooser" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "FilterEditor" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "Left" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "None" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "Right" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "FixedStyle" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "SearchPanel" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemSortAscending" });
            viewTable.ColumnMenuCustomizations.Add(new DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction { ItemName = "ItemSortDescending" });

            itemRemoveColumn = new BarButtonItem { Name = "itemRemoveColumn", Content = "Удалить поле" };
            // The glyph is a relative pack URI into the Broker assembly's Images folder.
            itemRemoveColumn.Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Broker;component/Images/delete-16x16.png", UriKind.Relative));
            itemRemoveColumn.ItemClick += new ItemClickEventHandler(itemRemoveColumn_ItemClick);
            // Each call adds a new item with its own ItemClick subscription; the field always
            // points to the newest item.
            viewTable.ColumnMenuCustomizations.Add(itemRemoveColumn);
        }

        /// <summary>
        /// Removes the right-clicked charge column. If its first footer sum is a nonzero decimal,
        /// the user must confirm that the entered costs will be zeroed, and any answer other than
        /// Yes cancels. SetDefaultValue then receives the charge type read from Tag. Columns
        /// without a Tag are ignored.
        /// </summary>
        private void itemRemoveColumn_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (activeColumn != null && activeColumn.Tag != null)
            {
                if (activeColumn.TotalSummaries.Count > 0 && activeColumn.TotalSummaries[0].Value is decimal && (decimal)activeColumn.TotalSummaries[0].Value != 0M)
                {
                    if (System.Windows.MessageBox.Show("Внесенные вами затраты будут обнулены! Продолжить?", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.Yes)
                        return;
                }

                ChargesAndDeductionsType type = (ChargesAndDeductionsType)activeColumn.Tag;
                gridTable.Columns.Remove(activeColumn);
                DataSource.SetDefaultValue(type);
            }
        }

        /// <summary>
        /// Records the column whose header menu opened and enables removal only for a column with a
        /// Tag, as set by CreateColumn.
        /// </summary>
        private void viewTable_ShowGridMenu(object sender, DevExpress.Xpf.Grid.GridMenuEventArgs e)
        {
            if (e.MenuType == DevExpress.Xpf.Grid.GridMenuType.Column)
            {
                activeColumn = (DevExpress.Xpf.Grid.GridColumn)e.MenuInfo.Column;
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
        /// Fills the popup with one item per total not yet on ManualAllocation, opens it below the
        /// toggle button and checks the button. Clicking an item switches that total to
        /// ManualAllocation and rebuilds the table, which adds its column.
        /// </summary>
        private void bAddColumn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            menuColumns.Items.Clear();

            foreach (var item in DataSource.TotalCostList.Where(a => a.AllocationAlgorithm != AllocationAlgorithm.ManualAllocation))
            {
                var m = new System.Windows.Controls.MenuItem();

                // The item name comes from the enum name, for example itemGr15.
                m.Name = string.Format("item{0}", item.ChargesAndDeductionsType.ToString());
                m.Header = item.Name;
                m.Tag = item;

                // Gr21 through Gr24 get a different background tint from the other charge types.
                m.Background = item.ChargesAndDeductionsType == ChargesAndDeductionsType.Gr21 ||
                                item.ChargesAndDeductionsType == ChargesAndDeductionsType.Gr22 ||
                                item.ChargesAndDeductionsType == ChargesAndDeductionsType.Gr23 ||
                                item.ChargesAndDeductionsType == ChargesAndDeductionsType.Gr24 ?
                                new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xE1, 0xDD, 0xFF, 0xCE)) :
                                new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xFF, 0xFF, 0xCE));

                m.Click += new System.Windows.RoutedEventHandler((s, a) => {

                    System.Windows.Controls.MenuItem item1 = (System.Windows.Controls.MenuItem)s;
                    TotalValue ch = (TotalValue)item1.Tag;
                    ch.AllocationAlgorithm = AllocationAlgorithm.ManualAllocation;
                    UpdateGridTable();
                });

                menuColumns.Items.Add(m);
            }

            // The placement target is the button stored by bAddColumn_Loaded.
            menuColumns.PlacementTarget = bAddColumn;
            menuColumns.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menuColumns.IsOpen = true;

            bAddColumn.IsChecked = true;
        }

        /// <summary>
        /// Stores the toggle button and enables it only while some total can still be switched to
        /// manual allocation. Without a DataSource the enabled state is left unchanged.
        /// </summary>
        private void bAddColumn_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            bAddColumn = (System.Windows.Controls.Primitives.ToggleButton)sender;

            if (DataSource != null)
                bAddColumn.IsEnabled = DataSource.TotalCostList.Any(a => a.AllocationAlgorithm != AllocationAlgorithm.ManualAllocation);
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Switching to the second tab triggers UpdateGridTable through
            // tabControl_SelectionChanged.
            tabControl.SelectedIndex = 1;
        }

        /// <summary>
        /// Total goods rows are read-only in the table, and gridTable_CustomSummary leaves them out
        /// of the footer sums.
        /// </summary>
        private void viewTable_ShowingEditor(object sender, DevExpress.Xpf.Grid.ShowingEditorEventArgs e)
        {
            ITableCostGoody ch = e.Row as ITableCostGoody;

            if (ch != null && ch.IsTotalGoody)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Delete sets each selected cell to 0 when it lies in a tagged charge column and a row not
        /// flagged IsTotalGoody. All other cells keep their values. The key event is not marked
        /// handled.
        /// </summary>
        private void viewTable_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                IList<DevExpress.Xpf.Grid.GridCell> list = viewTable.GetSelectedCells();

                foreach (var cell in list)
                {
                    var item = gridTable.GetRow(cell.RowHandle) as ITableCostGoody;

                    if (cell.Column.Tag != null && item != null && !item.IsTotalGoody)
                    {
                        gridTable.SetCellValue(cell.RowHandle, cell.Column, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the box-clearing dialog with the top-level goods of a GTD, numbered by position;
        /// child goods are not listed. Any other main object throws. Afterwards DataSource is
        /// re-assigned through null to refresh the bindings.
        /// </summary>
        private void button3_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ex10_g45g12g43_autoclear_window win = new ex10_g45g12g43_autoclear_window();
            GTD gtd = DataSource.MainObject as GTD;


            BindingList<GTDGoody> list = new BindingList<GTDGoody>();
            if (gtd != null)
            {
                for (int i = 0; i < gtd.Goodys.Count; i++)
                {
                    gtd.Goodys[i].GoodyNumForTable = (i + 1).ToString();
                    list.Add(gtd.Goodys[i]);
                }
            }
            else
            {
                throw new Exception("неверный тип приведения (значение пусто). BrokerDataClasses.ucTotalTableCosts ");
            }

            win.DataSource = list;
            win.ShowDialog();

            TableCosts dataSource = DataSource;
            DataSource = null;
            DataSource = dataSource;
        }

        private void linkCurrencyCode_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void linkDocumentCode_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens dictionary 33 for the focused DTS row, with the document date, only when a row
            // is focused.
            if (view_dts_6.FocusedRow != null && view_dts_6.FocusedRow != null)
            {
                DateTime documentDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(fData);
                AppData.Dictionarys.GetDictionary(33, documentDate).Exec(view_dts_6.FocusedRow);
            }
        }

        private void ePrDocumentDate_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((DevExpress.Xpf.Editors.DateEdit)sender).NullValue = DateTime.MinValue;
        }

        private void bAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The new item is created with Dts1 as its owner, then appended and focused.
            OTR_DTS1.G6_item item = new OTR_DTS1.G6_item(DataSource.Dts1);
            DataSource.Dts1.List.Add(item);
            view_dts_6.FocusedRow = item;
        }

        /// <summary>
        /// Deletes the focused item after confirmation. Focus moves to the item before it, or to
        /// the new first item when the first was deleted: removing index 3 focuses index 2, and
        /// removing index 0 focuses the former index 1. If the list becomes empty, a blank item is
        /// added and focused.
        /// </summary>
        private void bDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OTR_DTS1.G6_item item = grid_dts_6.GetFocusedRow() as OTR_DTS1.G6_item;
            if (item == null)
            {
                System.Windows.MessageBox.Show("Выберите запись для удаления!",
                    "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }
            System.Windows.MessageBoxResult res = System.Windows.MessageBox.Show("Вы действительно хотите удалить выбранную запись?",
                "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
            if (res == System.Windows.MessageBoxResult.Yes)
            {
                // The index is read before Remove, because afterwards the item is no longer in the
                // list.
                int _index = DataSource.Dts1.List.IndexOf(item);
                DataSource.Dts1.List.Remove(item);
                if (DataSource.Dts1.List.Count > 0)
                    view_dts_6.FocusedRow = _index > 0 ? DataSource.Dts1.List[_index - 1] : DataSource.Dts1.List[0];
                if (DataSource.Dts1.List.Count == 0)
                {
                    DataSource.Dts1.List.Add(new OTR_DTS1.G6_item(DataSource.Dts1));
                    view_dts_6.FocusedRow = DataSource.Dts1.List[0];
                }
            }
        }

        /// <summary>
        /// A focused item is required even though every item is deleted. After clearing, one blank
        /// item is added and focused, as in bDelete_Click.
        /// </summary>
        private void bDeleteAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OTR_DTS1.G6_item item = grid_dts_6.GetFocusedRow() as OTR_DTS1.G6_item;
            if (item == null)
            {
                System.Windows.MessageBox.Show("Выберите запись для удаления!",
                    "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }
            System.Windows.MessageBoxResult res = System.Windows.MessageBox.Show("Вы действительно хотите удалить все записи?",
                "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
            if (res == System.Windows.MessageBoxResult.Yes)
            {
                DataSource.Dts1.List.Clear();
                DataSource.Dts1.List.Add(new OTR_DTS1.G6_item(DataSource.Dts1));
                view_dts_6.FocusedRow = DataSource.Dts1.List[0];
            }
        }

        /// <summary>
        /// Hides the search panel on any grid whose Loaded event is wired here. A sender that is
        /// not a GridControl is ignored.
        /// </summary>
        private void PART_GridControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var grid = sender as DevExpress.Xpf.Grid.GridControl;
            if (grid != null)
            {
                grid.View.ShowSearchPanelMode = DevExpress.Xpf.Grid.ShowSearchPanelMode.Never;
            }
        }
    }
}
