/*
 * Computes a penalty for one G47Item in a dialog and writes the result back. The window binds two
 * editors to the item's payment code and payment mode code. It listens to the item's
 * PropertyChanged to decide whether the mode code is in the percent list for the given date, and
 * switches panels between a manual mode (rate, days, coefficient) and an automatic mode (start and
 * stop dates with per-period details). A BindingPeni instance used as DataContext holds the
 * entered values and recomputes the penalty on each change, reporting either a number or a prompt
 * through Penistr and IsDone. On OK the window copies the result into the item, or in automatic
 * mode builds one new item per detail row into G47Items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using static BrokerDataClasses.AppData.Dictionary;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using CommonControl;
using Sector.Core;
using Window = System.Windows.Window;
using G47 = BrokerDataClasses.G47;
using DictionaryBase = BaseDict.BaseDictionary;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for PeniCount.xaml
    /// </summary>
    public partial class PeniCount
    {
        #region Fields (5) 

        /// <summary>
        /// True when the item's payment mode code is in the percent list for Date; set in
        /// PropG47Changed together with the BindingPeni copy, and read by UpdateAvtocalcMode and
        /// OKclick.
        /// </summary>
        bool isprocentmode;
        private G47Item g47;
        /// <summary>
        /// Reference date for the percent list and both dictionary lookups; stays default(DateTime)
        /// when the caller omits the argument.
        /// </summary>
        private DateTime Date;
        /// <summary>
        /// Decimal digits allowed for the rate, taken from print settings; used both as the
        /// editor's MaxDecimalCount and when normalizing rates written to items, so the two agree.
        /// </summary>
        private int qnulls = PrintProperty.QuntityNullsPrintG47_penirate;
        /// <summary>
        /// Filled only by OKclick in automatic mode, one item per detail row; cleared at the start
        /// of every OK click, so after a manual-mode OK it is empty.
        /// </summary>
        private readonly List<G47Item> g47Items = new List<G47Item>();

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Owner reached through two MainObject levels of the item; its AvtoCalcPeni flag is the
        /// stored on/off switch for automatic mode.
        /// </summary>
        readonly BrokerDataClasses.GTD gtd;
        
        /// <summary>
        /// The null check runs before InitializeComponent, so no UI is built for a missing item.
        /// The check box handlers are attached only after IsChecked is seeded from gtd, so that
        /// initial assignment does not fire them and write back to gtd.
        /// </summary>
        public PeniCount(G47Item obj,DateTime _d=new DateTime())
        {
            Date = _d;
            if (obj == null)
                throw new ArgumentNullException("ошибка: рачет пени - G47item пуст");
            InitializeComponent();
            g47 = obj;
            g47.PropertyChanged += PropG47Changed;
            // Changes to the item's codes appear in these editors, which PropG47Changed and the
            // pick handlers read to set the presence flags.
            Binding binding = new System.Windows.Data.Binding("PaymentModeCode") { Source = g47 };
            ePaymentModeCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty,binding);

            Binding bindingPaymentCode = new System.Windows.Data.Binding("PaymentCode") { Source = g47 };
            ePaymentCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, bindingPaymentCode);

            // Rate and coefficient start from the static defaults on G47; the coefficient goes
            // into both the manual and the automatic editor.
            RateofRefinance.EditValue = G47.Peni_Rate;
            CofKrat.EditValue = G47.Peni_coef;
            CofKratAvtoCalc.EditValue = G47.Peni_coef;
            RateofRefinance.MaxDecimalCount = qnulls;
            gtd = (BrokerDataClasses.GTD)obj.MainObject.MainObject;

            chkAvtoCalc.IsChecked = gtd.AvtoCalcPeni;
            chkAvtoCalc.Checked += ChkAvtoCalc_Checked;
            chkAvtoCalc.Unchecked += ChkAvtoCalc_Unchecked;
            stackPeriod.Visibility = Visibility.Collapsed;
            expanderDetails.Visibility = Visibility.Collapsed;

            StackPanel_kratnostAvtoCalc.Visibility = Visibility.Collapsed;

            // When DataContext is a BindingPeni, it is seeded with the gtd flag and today's stop
            // date, and a synthetic PaymentModeCode change runs so isprocentmode and the PC/PMC
            // flags are set before the layout below is chosen.
            var binding_peni = DataContext as BindingPeni;
            if (binding_peni != null)
            {
                binding_peni.AvtoCalc = gtd.AvtoCalcPeni;
                binding_peni.StopDate = DateTime.Today;
                PropG47Changed(g47, new PropertyChangedEventArgs("PaymentModeCode"));
            }

            // Applies the real layout over the collapsed defaults above; without this call the
            // period and detail panels would stay hidden even when gtd already has automatic mode
            // on.
            UpdateAvtocalcMode();
        }

        /// <summary>
        /// Both check box handlers update gtd first, then the view model, whose AvtoCalc setter
        /// recomputes the penalty, then the layout.
        /// </summary>
        private void ChkAvtoCalc_Unchecked(object sender, RoutedEventArgs e)
        {
            gtd.AvtoCalcPeni = false;
            var binding_peni = DataContext as BindingPeni;
            if (binding_peni != null)
            {
                binding_peni.AvtoCalc = false;
            }
            UpdateAvtocalcMode();
        }

        private void ChkAvtoCalc_Checked(object sender, RoutedEventArgs e)
        {
            gtd.AvtoCalcPeni = true;
            var binding_peni = DataContext as BindingPeni;
            if (binding_peni != null)
            {
                binding_peni.AvtoCalc = true;
            }
            UpdateAvtocalcMode();
        }

        /// <summary>
        /// Chooses panel visibility from two flags, giving four layouts. In percent mode the
        /// multiplicity panel is Hidden rather than Collapsed, so it keeps its space but cannot be
        /// used. Automatic percent mode also hides the coefficient column, while manual percent
        /// mode leaves that column as it was. The automatic-mode multiplicity panel is collapsed in
        /// every branch.
        /// </summary>
        private void UpdateAvtocalcMode()
        {
            if (isprocentmode)
            {
                if (gtd.AvtoCalcPeni)
                {
                    stackCountDaysAndKoefKratnosti.Visibility = Visibility.Collapsed;
                    stackPanelRateofRefinance.Visibility = Visibility.Collapsed;
                    stackPeriod.Visibility = Visibility.Visible;
                    expanderDetails.Visibility = Visibility.Visible;
                    clmCoef.Visibility = Visibility.Collapsed;
                }
                else
                {
                    stackCountDaysAndKoefKratnosti.Visibility = Visibility.Visible;
                    stackPanelRateofRefinance.Visibility = Visibility.Visible;
                    stackPeriod.Visibility = Visibility.Collapsed;
                    expanderDetails.Visibility = Visibility.Collapsed;
                }
                StackPanel_kratnost.Visibility = Visibility.Hidden;
                StackPanel_kratnost.IsEnabled = false;
                StackPanel_kratnostAvtoCalc.Visibility = Visibility.Collapsed;
                return;
            }

            // Non-percent, automatic: dates and details replace the manual fields, and the
            // coefficient column is shown.
            if (gtd.AvtoCalcPeni)
            {
                stackCountDaysAndKoefKratnosti.Visibility = Visibility.Collapsed;
                stackPanelRateofRefinance.Visibility = Visibility.Collapsed;
                stackPeriod.Visibility = Visibility.Visible;
                expanderDetails.Visibility = Visibility.Visible;

                StackPanel_kratnostAvtoCalc.Visibility = Visibility.Collapsed;
                StackPanel_kratnost.Visibility = Visibility.Collapsed;
                StackPanel_kratnost.IsEnabled = false;
                clmCoef.Visibility = Visibility.Visible;
            }
            else
            {
                // Non-percent, manual: the day count, the rate and the enabled multiplicity panel
                // are shown.
                stackCountDaysAndKoefKratnosti.Visibility = Visibility.Visible;
                stackPanelRateofRefinance.Visibility = Visibility.Visible;
                stackPeriod.Visibility = Visibility.Collapsed;
                expanderDetails.Visibility = Visibility.Collapsed;
                StackPanel_kratnostAvtoCalc.Visibility = Visibility.Collapsed;
                StackPanel_kratnost.Visibility = Visibility.Visible;
                StackPanel_kratnost.IsEnabled = true;
            }
        }

        /// <summary>
        /// Runs for every property change on the item, not only the payment mode. Only a
        /// PaymentModeCode change recomputes the percent flag and layout. After any change the two
        /// presence flags are refreshed from the editors and the penalty is recomputed.
        /// </summary>
        void PropG47Changed(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName == "PaymentModeCode")
            {
                // The percent list depends on Date, so the same code can select different modes
                // for different dates.
                var persent = BrokerDataClasses.Spr.sprG47.GetPersent(Date);
                // The direct cast throws if DataContext is not a BindingPeni. The result is stored
                // in both the window and the view model so the layout and the formula agree.
                isprocentmode = ((BindingPeni) (this.DataContext)).isprocentmode=persent.Contains(g47.PaymentModeCode);

                if (isprocentmode)
                {
                    StackPanel_kratnost.Visibility = Visibility.Hidden;
                    StackPanel_kratnost.IsEnabled = false;
                }
                else
                {
                    StackPanel_kratnost.Visibility = Visibility.Visible;
                    StackPanel_kratnost.IsEnabled = true;
                }
                UpdateAvtocalcMode();
            }
            // PMC is set from the payment code editor and PC from the payment mode code editor; a
            // flag keeps its old value when its editor value is null.
            var items = this.DataContext as BindingPeni;
            if (items != null && ePaymentCode.EditValue != null)
                items.PMC = !String.IsNullOrEmpty(ePaymentCode.EditValue.ToString());
            if (items != null && ePaymentModeCode.EditValue != null)
                items.PC = !String.IsNullOrEmpty(ePaymentModeCode.EditValue.ToString());
            items.Peni();
        }

        #endregion Constructors 

        #region Properties (1) 

        /// <summary>
        /// Exposes the items built by OKclick in automatic mode.
        /// </summary>
        public List<G47Item> G47Items
        {
            get
            {
                return g47Items;
            }
        }

        #endregion Properties 

        #region Methods 

        /// <summary>
        /// In automatic mode each detail row becomes a new item carrying the row's days, rate, base
        /// and sum plus g47's two codes, and g47 itself is not modified. In manual mode the values
        /// are written straight into g47.
        /// </summary>
        private void OKclick(object sender, RoutedEventArgs e)
        {
            g47Items.Clear();
            if (gtd.AvtoCalcPeni)
            {
                var binding_peni = DataContext as BindingPeni;
                foreach (var detailItem in binding_peni.DetailsList)
                {
                    G47Item _peni = null;
                    var t = g47.GetType();
                    // Exact runtime type comparisons pick which of five item classes to create,
                    // each built with g47's MainObject.
                    if (t == typeof(G47Item)) _peni = new G47Item(g47.MainObject);
                    else if (t == typeof(KTSG47Item)) _peni = new KTSG47Item(g47.MainObject);
                    else if (t == typeof(G47ItemKdt)) _peni = new G47ItemKdt(g47.MainObject);
                    else if (t == typeof(G47ItemPGC)) _peni = new G47ItemPGC(g47.MainObject);
                    else if (t == typeof(G47ItemKDTKTS)) _peni = new G47ItemKDTKTS(g47.MainObject);

                    _peni.NumberDays = detailItem.CountDays;
                    // Rates are normalized to qnulls digits, as in manual mode.
                    _peni.Rate = detailItem.Rate.Normalize(qnulls);
                    _peni.TaxBase = detailItem.Value;
                    _peni.RateTotal = detailItem.Sum;
                    _peni.PaymentModeCode = g47.PaymentModeCode;
                    _peni.PaymentCode = g47.PaymentCode;
                    g47Items.Add(_peni);

                }
                // Returns early, so the manual-mode writes below never touch g47.
                this.DialogResult = true;
                this.Close();
                return;
            };

            // DialogResult becomes true only if the rate editor has a value and DataContext is a
            // BindingPeni; otherwise the window just closes.
            bool flag = true;
            decimal out_int = 1;
            // Days are parsed as decimal and truncated to int, so "30" gives 30. If parsing fails,
            // NumberDays keeps its previous value.
            if (decimal.TryParse(QunDays.Text, out out_int))
                g47.NumberDays = (int)out_int;
            if (RateofRefinance.EditValue.HasValue)
                g47.Rate = RateofRefinance.EditValue.Value.Normalize(qnulls);
            else
                flag = false;
            var peni = this.DataContext as BindingPeni;
            if (peni != null)
            {
                decimal sum;
                // Without braces this if covers only the TaxBase assignment, so the base is copied
                // only in percent mode. RateTotal is copied in both modes from GetPeni, the last
                // successfully computed penalty.
                if (isprocentmode)

                    if (decimal.TryParse(peni.SumNedoimki, out sum))
                        g47.TaxBase = sum;
                g47.RateTotal = peni.GetPeni;
            }
            else
                flag = false;
            if (flag)
                this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Runs dictionary 35 against g47 for Date, then refreshes PC from the payment mode code
        /// editor and recomputes; if that editor is empty, nothing is recomputed here.
        /// </summary>
        private void pickUp_paymentcode(object sender, RoutedEventArgs e)
        {
            DictionaryBase dictionaryBase = BrokerDataClasses.AppData.Dictionarys.GetDictionary(35,Date);
            dictionaryBase.Exec(g47, null);
            var items = this.DataContext as BindingPeni;
            if (items != null && ePaymentModeCode.EditValue != null)
            {
                items.PC = !String.IsNullOrEmpty(ePaymentModeCode.EditValue.ToString());
                items.Peni();
            }
        }
        /// <summary>
        /// Same pattern with dictionary 42: refreshes PMC from the payment code editor, recomputes,
        /// then moves focus to SumNEDOIMKI.
        /// </summary>
        private void pickUp_paymentModeCode(object sender, RoutedEventArgs e)
        {
            DictionaryBase dictionaryBase = BrokerDataClasses.AppData.Dictionarys.GetDictionary(42, Date);

            dictionaryBase.Exec(g47, null);
            var items = this.DataContext as BindingPeni;
            if (items != null && ePaymentCode.EditValue != null)
            {
                items.PMC = !String.IsNullOrEmpty(ePaymentCode.EditValue.ToString());
                items.Peni();
                this.SumNEDOIMKI.Focus();
            }
        }

        /// <summary>
        /// Rejects typed minus signs and decimal separators, so the day count is typed as a
        /// non-negative whole number.
        /// </summary>
        private void QunDays_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (e.Text == "-" || e.Text == "," || e.Text == ".")
                e.Handled = true;
        }
        /// <summary>
        /// Enter moves focus along the entry order: in automatic mode to the start date, in manual
        /// mode to the rate, then days, coefficient and OK.
        /// </summary>
        private void SumNEDOIMKI_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                if (gtd.AvtoCalcPeni)
                {
                    eStartDate.Focus();
                }
                else
                {
                    RateofRefinance.Focus();
                }
            }

        }
        private void RateofRefinance_PreviewKeyDown(object sender,
            System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                QunDays.Focus();
            }
        }

        private void QunDays_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                this.CofKrat.Focus();
            }
        }

        private void CofKrat_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                // OK is skipped while disabled, leaving focus on the coefficient.
                if (this.button_ok.IsEnabled)
                    this.button_ok.Focus();
            }
        }
        /// <summary>
        /// Detaches from the item so it no longer calls into this window after it closes.
        /// </summary>
        private void PeniCount_OnClosing(object sender, CancelEventArgs e)
        {
            g47.PropertyChanged -= PropG47Changed;
        }

        /// <summary>
        /// In automatic mode Enter moves from start date to stop date, then to the detail grid.
        /// </summary>
        private void eStartDate_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                eStopDate.Focus();
            }
        }

        private void eStopDate_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                dataGrid.Focus();
            }
        }

        #endregion Methods 
    }

    /// <summary>
    /// View model for the dialog. Every setter ignores an unchanged value; otherwise it stores the
    /// value, recomputes via Peni, then raises PropertyChanged. Numeric inputs are kept as strings
    /// and parsed only inside Peni.
    /// </summary>
    public class BindingPeni : INotifyPropertyChanged
    {
        private bool avtoCalc;
        public bool AvtoCalc
        {
            get { return avtoCalc; }
            set
            {
                if (avtoCalc == value) return;
                avtoCalc = value;
                this.Peni();
                OnPropertyChanged("AvtoCalc");
            }
        }

        private DateTime? startDate;
        public DateTime? StartDate
        {
            get { return startDate; }
            set
            {
                if (startDate == value) return;
                startDate = value;
                this.Peni();
                OnPropertyChanged("StartDate");
            }
        }

        private DateTime? stopDate;
        public DateTime? StopDate
        {
            get { return stopDate; }
            set
            {
                if (stopDate == value) return;
                stopDate = value;
                this.Peni();
                OnPropertyChanged("StopDate");
            }
        }

        private List<RefinancingRateResultItem> detailsList;
        public List<RefinancingRateResultItem> DetailsList
        {
            get { return detailsList; }
            set
            {
                if (detailsList == value) return;
                detailsList = value;
                OnPropertyChanged("DetailsList");
            }
        }

        /// <summary>
        /// Presence flags for the two codes, write-only from outside; Peni will not compute until
        /// both are true.
        /// </summary>
        private bool _pmc = false;
        private bool _pc = false;

        public bool PMC { set { _pmc = value; } }
        public bool PC { set { _pc = value; } }

        /// <summary>
        /// Starting values are one day, a zero base, and an empty coefficient and rate, so Peni
        /// reports missing fields until those two are entered.
        /// </summary>
        private string _qundays="1";
        private string _coef = "";
        private string _sumNedoimki = "0";
        private string _ratestv = "";
        private decimal _peni;
        private string _penistr = "заполните поля";
        private bool _isdone = false;
        /// <summary>
        /// Public field set by the window; selects the 360-day formula without coefficient or the
        /// 365-day formula with coefficient.
        /// </summary>
        public bool isprocentmode = false;

        public string QnDays
        {
            get { return _qundays; }
            set
            {
                if (_qundays == value) return;

                _qundays = value;
                Peni();
                OnPropertyChanged(() => QnDays);
            }
        }
        public string Coef
        {
            get { return _coef; }
            set
            {
                if (_coef == value) return;

                _coef = value;
                Peni();
                OnPropertyChanged(() => Coef);
            }
        }
      
        public string SumNedoimki
        {
            get { return _sumNedoimki; }
            set
            {
                if (_sumNedoimki == value) return;

                _sumNedoimki = value;
                Peni();
                OnPropertyChanged(() => SumNedoimki);
            }
        }
        public string Ratestv
        {
            get { return _ratestv; }
            set
            {
                if (_ratestv == value) return;

                _ratestv = value;
                Peni();
                OnPropertyChanged(() => Ratestv);
            }
        }

        /// <summary>
        /// Assigned only on successful computations, so after a failure it still holds the previous
        /// result, or zero if none succeeded.
        /// </summary>
        public decimal GetPeni
        { get { return _peni; } }

        /// <summary>
        /// Every instance loads the refinancing rate data through the shared connection before any
        /// calculation.
        /// </summary>
        public BindingPeni()
        {
            RefinancingRatesContext.Load(AppData.Connection);
        }

        /// <summary>
        /// Validates in a fixed order and stops at the first problem, writing a prompt to Penistr
        /// and clearing IsDone. The order is: missing fields, then the _pc flag, then the _pmc
        /// flag, then in automatic mode the start and stop dates, then unparsable numbers.
        /// </summary>
        public void Peni()
        {
            if (AvtoCalc)
            {
                if (string.IsNullOrEmpty(SumNedoimki) || string.IsNullOrEmpty(Coef))
                {
                    Penistr = "заполните поля";
                    _isdone = false;
                    OnPropertyChanged(() => Penistr);
                    OnPropertyChanged(() => IsDone);
                    return;
                }
            }
            // This check applies in automatic mode too, so days and rate must be non-empty even
            // though the automatic branches do not use them.
            if (string.IsNullOrEmpty(QnDays) || string.IsNullOrEmpty(SumNedoimki) || string.IsNullOrEmpty(Ratestv) || string.IsNullOrEmpty(Coef))
            {
                Penistr = "заполните поля";
                _isdone = false;
                OnPropertyChanged(() => Penistr);
                OnPropertyChanged(() => IsDone);
                return;
            }
            if (!_pc)
            {
                Penistr = "укажите Код Платежа";
                _isdone = false;
                OnPropertyChanged(() => Penistr);
                OnPropertyChanged(() => IsDone);
                return;
            }
            if (!_pmc)
            {
                Penistr = "укажите СП";
                _isdone = false;
                OnPropertyChanged(() => Penistr);
                OnPropertyChanged(() => IsDone);
                return;
            }

            // A DateTime.MinValue date counts as missing, the same as null.
            if (AvtoCalc)
            {
                if (StartDate == null || StartDate == DateTime.MinValue)
                {
                    Penistr = "укажите дату начала";
                    _isdone = false;
                    OnPropertyChanged(() => Penistr);
                    OnPropertyChanged(() => IsDone);
                    return;
                }
            }
            if (AvtoCalc)
            {
                if (StopDate == null || StopDate == DateTime.MinValue)
                {
                    Penistr = "укажите дату окончания";
                    _isdone = false;
                    OnPropertyChanged(() => Penistr);
                    OnPropertyChanged(() => IsDone);
                    return;
                }
            }

            decimal sum = 0;
            decimal rt = 0;
            decimal k = 1;
            decimal qd = 1;
            // All four strings must parse even though each branch below uses only some of them.
            if (!decimal.TryParse(SumNedoimki, out sum) || !decimal.TryParse(Ratestv, out rt) || !decimal.TryParse(Coef, out k) || !decimal.TryParse(QnDays, out qd))
            {
                _isdone = false;
                Penistr = "ошибка расчета";
                OnPropertyChanged(() => Penistr);
                OnPropertyChanged(() => IsDone);
                return;
            }

            // Percent mode: automatic calls Calc with false; manual is base × rate% × days / 360,
            // ignoring the coefficient. Example: 100000 at 8% for 30 days gives 666.666…, then
            // Round(2) and Normalize.
            if (isprocentmode)
            {
                if (AvtoCalc)
                {
                    // The dates are non-null here because the checks above would have returned
                    // otherwise. On success the total and per-period rows come from the result; on
                    // failure its error text becomes the status.
                    var result = RefinancingRatesContext.Calc(startDate.Value, stopDate.Value, sum, false);

                    if (result.IsSuccess)
                    {
                        _peni = result.Sum;
                        DetailsList = result.List;
                    }
                    else
                    {
                        _isdone = false;
                        Penistr = result.Error;
                        OnPropertyChanged(() => Penistr);
                        OnPropertyChanged(() => IsDone);
                        return;
                    }
                }
                else
                {
                    _peni = (((sum * (rt / 100.0M) * qd) / 360.0M)).Round(2).Normalize();
                }
            }
            else
            {
                // Other modes: automatic calls Calc with true; manual is base × rate% ×
                // coefficient × days / 365. Example: 100000 at 8% with coefficient 1 for 30 days
                // gives 657.534…, then Round(2) and Normalize.
                if (AvtoCalc)
                {
                    var result = RefinancingRatesContext.Calc(startDate.Value, stopDate.Value, sum, true);

                    if (result.IsSuccess)
                    {
                        _peni = result.Sum;
                        DetailsList = result.List;
                    }
                    else
                    {
                        _isdone = false;
                        Penistr = result.Error;
                        OnPropertyChanged(() => Penistr);
                        OnPropertyChanged(() => IsDone);
                        return;
                    }
                }
                else
                {
                    _peni = (((sum * (rt / 100.0M) * k * qd) / 365.0M)).Round(2).Normalize();
                }
            }

            // Success path: the status shows the number and IsDone turns true.
            Penistr = _peni.ToString();
            _isdone = true;
            OnPropertyChanged(() => Penistr);
            OnPropertyChanged(() => IsDone);
        }

        /// <summary>
        /// The setter raises IsDone too, but several paths in Peni set Penistr before changing
        /// _isdone. Peni therefore raises both again afterwards to publish the new IsDone value.
        /// </summary>
        public string Penistr
        {
            get { return _penistr; }
            set
            {
                if (_penistr == value) return;

                _penistr = value;
                OnPropertyChanged(() => Penistr);
                OnPropertyChanged(() => IsDone);
            }
        }
        /// <summary>
        /// Read-only; true only when the last Peni call reached its final success step.
        /// </summary>
        public bool IsDone
        {
            get
            { return _isdone; }
        }

        #region INotifyPropertChange

        /// <summary>
        /// Lets callers name the property with a lambda such as () =&gt; Penistr instead of a
        /// string.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> action)
        {
            var propertyName = GetPropertyName(action);
            OnPropertyChanged(propertyName);
        }

        private static string GetPropertyName<T>(Expression<Func<T>> action)
        {
            // The body must be a plain member access; any other expression fails this cast with
            // InvalidCastException.
            var expression = (MemberExpression)action.Body;
            var propertyName = expression.Member.Name;
            return propertyName;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised when there are no subscribers.
            if (PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
