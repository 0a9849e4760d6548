/*
 * Lets the user calculate interest on deferred payments for each goods item of a declaration and
 * copy the results into that item's g47 rows. The constructor moves any declaration-level
 * calculation onto the first goods item, and SyncGoodys then fills the goods combo box. The
 * calculate button works on the CalcProcentGTD in DataContext. For each output period it builds
 * G47Item rows from the refinancing-rate breakdown. G47Adder_click later swaps those rows into
 * every goods item's g47 list, replacing earlier rows that have the same payment mode code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using Sector.Core;


namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для CalcProcent_win.xaml
    /// </summary>
    public partial class CalcProcent_win
    {
        /// <summary>
        /// Declaration being edited, set once in the constructor and read by the calculation
        /// checks, SyncGoodys and G47Adder_click.
        /// </summary>
        readonly BrokerDataClasses.GTD _fData;


        public CalcProcent_win(BrokerDataClasses.GTD fData)
        {
            _fData = fData;
            
            InitializeComponent();



            // A declaration-level calculation with outputs goes to the first goods item only if
            // that item has no outputs of its own. It is cleared from the declaration either way,
            // so it is dropped when the first item already had a calculation.
            if (fData.CalcProcentGTD?.PaymantOuts?.Any() == true)
            {
                if ((fData.Goodys[0].CalcProcentGTD?.PaymantOuts?.Count() ?? 0) < 1)
                {
                    fData.Goodys[0].CalcProcentGTD = fData.CalcProcentGTD;
                }

                fData.CalcProcentGTD = null;
            }

            // Runs after InitializeComponent because it reads and fills ComboBoxEdit_goodys.
            SyncGoodys();
        }

        private void SyncGoodys()
        {
            // Keeps the selection across rebuilds. On the first fill SelectedIndex is -1, so index
            // 0 is chosen. If the third goods item (index 2) was open before a recalculation,
            // index 2 is reselected.
            var opened = 0;
            if (ComboBoxEdit_goodys.SelectedIndex >= 0)
            {
                opened = ComboBoxEdit_goodys.SelectedIndex;
            }


            // Labels read like "2 товар - есть расчет" when goods item 2 has at least one output,
            // or just "2 товар" otherwise.
            var goodys = _fData.Goodys.Select(s => new GoodyCalcItem(s, $"{s.GoodyNum} товар{(s.CalcProcentGTD?.PaymantOuts?.Any() == true ? " - есть расчет" : "")}", s.CalcProcentGTD)).ToList();

            ComboBoxEdit_goodys.ItemsSource = goodys;
            ComboBoxEdit_goodys.SelectedIndex = opened;
        }

        /// <summary>
        /// Расчет
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Without a CalcProcentGTD in DataContext nothing is calculated and only the combo box
            // labels are refreshed.
            if (_fData != null && DataContext is CalcProcentGTD d)
            {

                // Stops when the last calculated period already ends exactly on the gA date,
                // because no later period can be added.
                if (d.PaymantOuts?.Any() == true && d.PaymantOuts.Last().DateTimeEnd == _fData.gA.Date)
                {
                    MessageBox.Show("Последний период расчета заканчивается датой графы А - больше добавить расчет нельзя.", "Внимание!!!",MessageBoxButton.OK,MessageBoxImage.Hand);
                    return;
                }

                if (d.Date >= _fData.gA.Date)
                {
                    MessageBox.Show("Период расчета должен начинаться раньше чем дата графы А", "Внимание!!!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }


                // The outputs are filled in below, so the rates must be loaded before the loop.
                var outs = d.Calc();

                Broker.GTD.RefinancingRatesContext.Load(AppData.Connection);
                foreach (var _out in outs)
                {

                    // Resetting the list means a repeated calculation replaces the rows instead of
                    // adding to them.
                    _out.G47Items = new BindingList<G47Item>();

                    decimal sum;
                    // The installment sum is the tax base unless it is zero, in which case the
                    // paid sum is used. For example, with SumRsrochki 0 and SumOplati 1000 the
                    // base is 1000.
                    if (_out.SumRsrochki == 0)
                    {
                        sum = _out.SumOplati;
                    }
                    else
                    {
                        sum = _out.SumRsrochki;
                    }

                    // The result carries one row per rate (days, rate, base, amount) in List and
                    // their total in Sum.
                    var calc = Broker.GTD.RefinancingRatesContext.Calc(_out.DateTimeStart, _out.DateTimeEnd, sum, false);

                    // Rows are built only when the window's Tag is a GTDGoody that has a g47.
                    // Otherwise the output keeps an empty G47Items and its ProcentRasrochki is
                    // left unchanged.
                    var t = Tag as GTDGoody;


                    if (calc != null && calc.List.Any())
                    {

                        if (t != null)
                        {
                            var g47 = t?.g47;
                            if (g47 != null)
                            {
                                foreach (var s in calc.List)
                                {
                                    // Each rate row becomes a G47Item owned by the goods item in
                                    // Tag. Its rate is normalized to the configured count of print
                                    // digits, and its mode code is taken from the output's
                                    // interest code.
                                    var item = new G47Item(t)
                                    {
                                        NumberDays = s.CountDays,
                                        Rate = s.Rate.Normalize(AppData.Properties.PrintProperty.QuntityNullsPrintG47_penirate),
                                        TaxBase = s.Value,
                                        RateTotal = s.Sum,
                                        PaymentModeCode = _out.PaymantCodeProcent,
                                        PaymentCode = _out.PaymentOsobenostYplati,
                                    };
                                    _out.G47Items.Add(item);
                                }
                                // Total interest for the period across all rate rows.
                                _out.ProcentRasrochki = calc.Sum;
                            }
                        }
                    }
                }
            }
            // Rebuilds the labels so that a goods item with a new calculation shows "есть расчет".
            SyncGoodys();
            

        }

        
        /// <summary>
        /// Кнопка +
        /// </summary>
        private void ButtonAddNewInput_OnClick(object sender, RoutedEventArgs e)
        {
            // The new row is linked to the current calculation and focused so it can be edited at
            // once.
            var pay_goody = DataContext as CalcProcentGTD;
            var newPay = new PaymantIN(pay_goody);
            pay_goody?.PaymantINs.Add(newPay);

            view_input.FocusedRow = newPay;
        }



        /// <summary>
        /// Кнопка обнулить
        /// </summary>
        private void ButtonClearInput_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as CalcProcentGTD)?.Clear(false);
        }



        /// <summary>
        /// дропДауны
        /// </summary>
        private void ePaymentModeCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // The dictionary needs the focused row as its target. It looks up values valid on the
            // declaration's gA date, which it reaches through the MainObject chain. Afterwards the
            // next cell's editor is opened to keep entry flowing.
            if (grid_imput.GetFocusedRow() == null)
            {
                return;
            }

            var gtd_calc_context = DataContext as CalcProcentGTD;

            AppData.Dictionarys.GetDictionary(C_Dicts.DDL_PaymentModeCode, (gtd_calc_context.MainObject.MainObject as BrokerDataClasses.GTD).gA.Date).Exec(grid_imput.GetFocusedRow(), null);

            grid_imput.View.MoveNextCell();
            grid_imput.View.ShowEditor();
        }
        /// <summary>
        /// Same flow as the mode code picker, but using the payment way dictionary.
        /// </summary>
        private void ePaymentModeWAYCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid_imput.GetFocusedRow() == null)
            {
                return;
            }

            var gtd_calc_context = DataContext as CalcProcentGTD;

            AppData.Dictionarys.GetDictionary(C_Dicts.DDL_PaymentModeWAYCode, (gtd_calc_context.MainObject.MainObject as BrokerDataClasses.GTD).gA.Date).Exec(grid_imput.GetFocusedRow(), null);

            grid_imput.View.MoveNextCell();
            grid_imput.View.ShowEditor();
        }
        /// <summary>
        /// добавить процент во вкладку гоодя
        /// </summary>
        private void G47Adder_click(object sender, RoutedEventArgs e)
        {
            // Items built by SyncGoodys, one per goods item of the declaration.
            var list = ComboBoxEdit_goodys.ItemsSource as List<GoodyCalcItem>;


            if (list != null && list.Any())
            {

                foreach (var w in list)
                {


                    var g47 = w.Goody.g47;
                    if (g47 != null)
                    {
                        if (w.Data != null)
                        {
                            // Existing g47 rows whose mode code matches any interest code in the
                            // outputs are removed before the new rows are added, so copying again
                            // replaces rows rather than duplicating them. Two outputs sharing one
                            // code cause a single removal pass.
                            foreach (var code in w.Data.PaymantOuts.Select(s => s.PaymantCodeProcent).Distinct())
                            {
                                foreach (var s in g47.List.Where(s => s.PaymentModeCode == code).ToList())
                                {
                                    g47.List.Remove(s);
                                }
                            }

                            foreach (var s in w.Data.PaymantOuts)
                            {
                                foreach (var a in s.G47Items)
                                {
                                    g47.List.Add(a);
                                }
                            }
                        }

                        // Every row, old or newly added, is pointed at its goods item.
                        foreach (var s in g47.List)
                        {
                            s.MainObject = w.Goody;
                        }
                        Close();
                    }
                    else
                    {
                        // Goods items processed before this one have already been updated when the
                        // exception is thrown.
                        throw new
                            Exception($@"CalcProcent_win. не найдена гр47 у товара №{w.Goody.GoodyNum}");
                    }
                }
            }
        }


        /// <summary>
        /// Кнопка удалить выбранные записи
        /// </summary>
        private void Buttondelete_OnClick(object sender, RoutedEventArgs e)
        {
            // The selection is copied to a list first, so removing rows does not change the
            // collection being enumerated.
            foreach (PaymantIN s in view_input.SelectedRows.Cast<PaymantIN>().ToList())
            {
                (DataContext as CalcProcentGTD)?.PaymantINs.Remove(s);
            }
        }


        private void ePaymentProcentModeCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // The interest code reuses the payment mode dictionary, which puts the chosen value
            // into PaymantCode. The current PaymantCode is saved, the pick is moved into
            // PaymantCodeProcent, and the saved value is then restored.
            var selected = grid_imput.GetFocusedRow() as PaymantIN;

            if (selected == null)
            {
                return;
            }

            var currentValue = selected.PaymantCode;

            var gtd_calc_context = DataContext as CalcProcentGTD;
            
            var gtd = gtd_calc_context.MainObject.MainObject as BrokerDataClasses.GTD;

            AppData.Dictionarys.GetDictionary(C_Dicts.DDL_PaymentModeCode, gtd.gA.Date).Exec(grid_imput.GetFocusedRow(), null);

            selected.PaymantCodeProcent = selected.PaymantCode;
            selected.PaymantCode = currentValue;

            grid_imput.View.MoveNextCell();
            grid_imput.View.ShowEditor();
        }


        //Сохранить в эксель таблицу наполнения граф 47
        private void SaveEcxel_click(object sender, RoutedEventArgs e)
        {
            var gtd_calc_context = DataContext as CalcProcentGTD;

            // Exports only when there are outputs. The saved file is then opened with the program
            // the system associates with .xlsx.
            if (gtd_calc_context.PaymantOuts.Any())
            {
                var d = new SaveFileDialog
                {
                    FileName = "Расчет процентов по периодическим платежам.xlsx",
                    Filter = "*.xlsx|*.xlsx",
                };
                if (d.ShowDialog() == true)
                {
                    view_outs.ExportToXlsx(d.FileName);
                    Process.Start(d.FileName);
                }
            }
        }



        /// <summary>
        /// Selecting all text when an editor opens makes typing replace the cell value.
        /// </summary>
        private void View_input_OnShownEditor(object sender, EditorEventArgs e)
        {
            e.Editor?.SelectAll();
            e.Handled = true;
        }


        /// <summary>
        /// Pairs a goods item with its combo box label and the calculation it held when SyncGoodys
        /// ran.
        /// </summary>
        internal class GoodyCalcItem
        {
            public GTDGoody Goody { get; }
            public string Name { get; }
            public CalcProcentGTD Data { get; }

            public GoodyCalcItem(GTDGoody goody, string name, CalcProcentGTD data)
            {
                Goody = goody;
                Name = name;
                Data = data;
            }

            public override string ToString()
            {
                return $"{{ Goody = {Goody}, Name = {Name}, Data = {Data} }}";
            }
        }

        
    }
}
