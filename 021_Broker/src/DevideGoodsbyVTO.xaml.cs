/*
 * Shows a WPF dialog that lists the goods of a customs declaration for which IsSupportVTO returns
 * true, each with the first VTO rate and first ETT rate found, and lets the user tick goods. The
 * constructor stores the source declaration, and the Loaded event fills the grid. The confirm
 * button calls CreateDT twice. The first call builds a new declaration from the ticked goods,
 * marked VTO. The second builds one from every other good of the source, unmarked. Each clone has
 * its goods copied, cost totals rescaled, country field set and rates recalculated before it is
 * saved. VTOGoody is the grid row that raises change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using DevExpress.Xpf.Editors.Helpers;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.G47Recalc;
using Sector.Core;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для DevideGoodsbyVTO.xaml
    /// </summary>
    public partial class DevideGoodsbyVTO : Window
    {
        /// <summary>
        /// Source declaration. It is read to build the grid and is the template cloned by CreateDT
        /// for both new declarations.
        /// </summary>
        private BrokerDataClasses.GTD fdata;
        /// <summary>
        /// Grid rows, built by Filldata and bound as the grid's ItemsSource, so ticking a checkbox
        /// changes Doit here.
        /// </summary>
        private BindingList<VTOGoody> List;

        public DevideGoodsbyVTO(BrokerDataClasses.GTD _fdata)
        {
            fdata = _fdata;
            InitializeComponent();
            // The grid is filled once the window has loaded, not in the constructor.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Filldata();
        }

        private void Filldata()
        {
            if (fdata==null)
                return;
            // Both lookups use the same rate type, chosen by the regime direction (export or
            // import), the good's g33, the declaration date and the country code g34.Code. The ETT
            // lookup differs only by passing false.
            List = new BindingList<VTOGoody>(fdata.Goodys.Where(s => s.IsSupportVTO()).Select(s =>
            {
                var VTO =
                    Rates.GetRate(fdata.Regime.Direction == Direction.Экспорт ? RateType.ВТО_Э : RateType.ВТО_И, s.g33, fdata.gA.Date,
                        s.g34.Code);
                var ETT =
                    Rates.GetRate(fdata.Regime.Direction == Direction.Экспорт ? RateType.ВТО_Э : RateType.ВТО_И, s.g33, fdata.gA.Date,
                        s.g34.Code, false);
                // Only the first rate of each result is kept. A null or empty result leaves the
                // cell null.
                RateInfo _vtorate = VTO != null && VTO.Any() ? VTO[0] : null;
                RateInfo _ettrate = ETT != null && ETT.Any() ? ETT[0] : null;
                return new VTOGoody() { Goody = s, VTOrate = _vtorate, ETTrate = _ettrate };
            }).ToList()
            );
            GridControl.ItemsSource = List;
        }

        private async void Doit_Click(object sender, RoutedEventArgs e)
        {
            // This is a lazy query, so each later use, including the Any inside the lambda below,
            // reads the ticks as they are at that moment.
            var _l = List.Where(s => s.Doit);
            if (!_l.Any())
                return;
            try {
                // The VTO declaration takes only the ticked goods. The ETT declaration takes every
                // source good whose ID is not ticked, including goods never shown in the grid.
                // When nothing remains, CreateDT returns "", and the message then omits the ETT
                // part.
                var list = await CreateDT(_l.Select(s => s.Goody).ToList(), true);
                var ettlist = await CreateDT(fdata.Goodys.Where(s => !_l.Any(d => d.Goody.ID == s.ID)).ToList(), false);
                MessageBox.Show("Декларации созданы\n Номера: ВТО -" + list+ (string.IsNullOrEmpty(ettlist) ? "" : ", ЕТТ - " + ettlist));
                DialogResult = true;
                Close();
            } catch (Exception ex) when (G47RecalcRouting.UseNewMechanism) {
                GTDService.Logger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// Returns the NumID of the saved declaration, or "" when _l is empty. The empty case means
        /// the Goodys[0] reads below always have a first element.
        /// </summary>
        private async System.Threading.Tasks.Task <string> CreateDT(IEnumerable<GTDGoody> _l, bool vto)
        {
            if (!_l.Any())
                return "";
            // IsLoaded stays false and event handlers stay unregistered while goods and totals are
            // rebuilt. Both are restored near the end, after the totals are set.
            var newgtd = GTDService.GetClone(fdata,true);
            newgtd.VTO_sign = vto; 
            newgtd.IsLoaded = false;
            newgtd.UnregisterEventHandlers(true);
            // Both lists are emptied so that the clone holds only copies of the goods passed in.
            newgtd.ListGoodys.Clear();
            newgtd.Goodys.Clear();
      
            foreach (var goody in _l)
            {
                var newgoody = new GTDGoody(newgtd);
                newgoody.Assign(goody);
                newgtd.Goodys.Add(newgoody);
                // A total good brings along its sub-lines from the source, matched by
                // TotalGoodyID. If it has none, the copy is turned into an ordinary good so it is
                // still counted in g22.
                if (newgoody.IsTotalGoody)
                {
                    var _lls = fdata.ListGoodys.Where(s => s.TotalGoodyID == goody.ID);
                    if (_lls.Any())
                        foreach (var llgoody in _lls.Where(s => true))
                        {
                            var newllgoody = new GTDGoody(newgtd);
                            newllgoody.Assign(llgoody);
                            newgtd.ListGoodys.Add(newllgoody);
                        }
                    else
                        newgoody.IsTotalGoody = false;

                }
            }
            // The default is "РАЗНЫЕ". If every good has the same non-empty g34.Code, the country
            // is looked up by CodeLat2 in the dictionary valid on the document date. For example,
            // DE, DE gives Germany's record, DE, FR keeps "РАЗНЫЕ", and a code not found clears
            // the name.
            newgtd.g16.Name = "РАЗНЫЕ";
            var s1 = newgtd.Goodys[0].g34.Code;
            var ss = true;
            //Если все товары из одной страны отобразим её в графе 16
            for (int i = 1; i < newgtd.Goodys.Count; i++)
            {
                if (s1 != newgtd.Goodys[i].g34.Code)
                {
                    ss = false;
                    newgtd.g16.Name = "РАЗНЫЕ";
                    break;
                }
            }

            if (ss && !string.IsNullOrEmpty(newgtd.Goodys[0].g34.Code))
            {
                var gtdDate = GTDService.GetDocumentDate(newgtd); 
                var country = (sprCountryRec) AppData.Dictionarys.GetDictionary(Classificators.Страны, gtdDate)
                    .Find("CodeLat2", newgtd.Goodys[0].g34.Code);
                if (country != null)
                {
                    newgtd.g16.Assign(country);
                }
                else
                {
                    newgtd.g16.Name = "";
                }
            }
            // scall is the clone's share of the source's gross weight (g35), and scalp is its
            // share of the quantity (g42.Count). Each stays 1 if the division throws, for example
            // when the source total is zero.
            var scall = decimal.One;
            var scalp = decimal.One;
            //Возможно ИТОГО не совпал с ДТ
            try {
                scall = (newgtd.Goodys.Sum(s => s.g35) / fdata.Goodys.Sum(s => s.g35));
            } catch (Exception) { }
            //Возможно ИТОГО не совпал с ДТ
            try {
                scalp = (newgtd.Goodys.Sum(s => s.g42.Count) / fdata.Goodys.Sum(s => s.g42.Count));
            } catch (Exception) { }

            var costs = newgtd.TableCosts;
            // Each total not allocated by hand is scaled by the quantity share when allocated by
            // unit of measure, otherwise by the weight share, then rounded to 2 places. For
            // example, with goods weighing 300 of 1000, a total of 500 becomes 150.00.
            if (costs.TotalG13a.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG13a.Value = Utils.Round(costs.TotalG13a.Value * (costs.TotalG13a.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG13b.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG13b.Value = Utils.Round(costs.TotalG13b.Value * (costs.TotalG13b.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG14a.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG14a.Value = Utils.Round(costs.TotalG14a.Value * (costs.TotalG14a.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG14b.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG14b.Value = Utils.Round(costs.TotalG14b.Value * (costs.TotalG14b.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG14g.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG14g.Value = Utils.Round(costs.TotalG14g.Value * (costs.TotalG14g.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG14v.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG14v.Value = Utils.Round(costs.TotalG14v.Value * (costs.TotalG14v.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG15.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG15.Value = Utils.Round(costs.TotalG15.Value * (costs.TotalG15.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG16.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG16.Value = Utils.Round(costs.TotalG16.Value * (costs.TotalG16.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG17.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG17.Value = Utils.Round(costs.TotalG17.Value * (costs.TotalG17.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG18.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG18.Value = Utils.Round(costs.TotalG18.Value * (costs.TotalG18.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG19.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG19.Value = Utils.Round(costs.TotalG19.Value * (costs.TotalG19.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG21.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG21.Value = Utils.Round(costs.TotalG21.Value * (costs.TotalG21.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG22.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG22.Value = Utils.Round(costs.TotalG22.Value * (costs.TotalG22.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalG23.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalG23.Value = Utils.Round(costs.TotalG23.Value * (costs.TotalG23.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            if (costs.TotalEx11.AllocationAlgorithm != AllocationAlgorithm.Вручную)
                costs.TotalEx11.Value = Utils.Round(costs.TotalEx11.Value * (costs.TotalEx11.AllocationAlgorithm == AllocationAlgorithm.ЕдиницаИзмерения ? scalp : scall), 2, false);
            // Switching to manual mode keeps the scaled totals from being recomputed. Weights, g12
            // and g22 are then rebuilt from the copied goods.
            costs.CalcCostMode = CalcCostMode.Ручной;
            costs.TotalWeightBrutto = newgtd.Goodys.Sum(s => s.g35);
            costs.TotalWeightNetto = newgtd.Goodys.Sum(s => s.g38);
            newgtd.g12 = newgtd.Goodys.Sum(s => s.g45);
            // Total goods are left out of the count and their sub-lines are added instead, so each
            // quantity is counted once.
            newgtd.g22.Count= newgtd.Goodys.Where(s => !s.IsTotalGoody).Sum(s => s.g42.Count) + newgtd.ListGoodys.Sum(s => s.g42.Count);
            costs.RecalcGoodys();
            if (costs != null)
            {
                // The table sums are recalculated only when at least one cost is allocated by
                // hand.
                if (costs.TotalCostList.Any(a => a.AllocationAlgorithm == AllocationAlgorithm.Вручную))
                {
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TC);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TC_1);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TC_2);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TC_3);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TC_4);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TC_5);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TC_6);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TC_7);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TC_8);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TD);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TD_1);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TD_2);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TD_3);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TD_4);
                    costs.CalcSumOnTable(ChargesAndDeductionsType.TD_5);
                }
            }
            // The auto flags and IsLoaded are set before the G47 recalculation, which uses either
            // the async new mechanism or ReSelectG47Rates. It is followed by GB, graphs 4.1 and 6,
            // and a second goods recalculation before saving.
            newgtd.AutoCalcG47 = true;
            newgtd.AutoCalcGB = true;
            newgtd.IsLoaded = true;
            if (G47RecalcRouting.UseNewMechanism) {
                await newgtd.G47RecalcNewAsync(true);
            } else {
                newgtd.ReSelectG47Rates(false);
            }
            newgtd.DoCalcGB(true, true);
            newgtd.UpdateG4_1();
            newgtd.UpdateG6();
            newgtd.TableCosts.RecalcGoodys();
            // The comment records the kind of declaration and the source declaration's number.
            newgtd.Comment = (vto ? "ВТО" : "ЕТТ") + ". на основе ДТ - " + fdata.NumID;
            newgtd.Save();
            try
            {
                // Any failure here is ignored, so the number of the already saved declaration is
                // still returned.
                newgtd.UnregisterEventHandlers(false);
            }
            catch (Exception ) { } 
            return newgtd.NumID;
        }

        private void SelectAll_click(object sender, RoutedEventArgs e)
        {
            // Each setter raises a change notification, so the grid checkboxes update.
            List.ForEach((s) => s.Doit = true);
            
        }
    }
    /// <summary>
    /// A grid row that pairs a good with its first VTO and ETT rates and a tick flag read by the
    /// confirm button.
    /// </summary>
    public class VTOGoody :BrokerSaveObject
    {
        GTDGoody _goody;
        RateInfo _vtorate;
        RateInfo Ettrate;
        bool _doit;
        /// <summary>
        /// Every setter raises DoOnPropertyChange with its property name after storing the value.
        /// </summary>
        public bool Doit { get { return _doit; } set { _doit = value; DoOnPropertyChange("Doit"); } }
        public GTDGoody Goody { get { return _goody; } set { _goody = value; DoOnPropertyChange("Goody"); } }
        public RateInfo VTOrate { get { return _vtorate; } set { _vtorate = value; DoOnPropertyChange("VTOrate"); } }
        public RateInfo ETTrate { get { return Ettrate; } set { Ettrate = value; DoOnPropertyChange("ETTrate"); } }
        /// <summary>
        /// The optional obj is passed unchanged to the base constructor.
        /// </summary>
        public VTOGoody(SaveObject obj = null) : base(obj) { }
    }
}
