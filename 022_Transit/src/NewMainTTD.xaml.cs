/*
 * Binds a TD document to the controls of a main data-entry sheet and opens detailed editors for
 * its fields. Assigning the DataSource dependency property runs DataSourceChanged, which does most
 * of the work. It subscribes to the TD's events and shows Resolution 1 or Resolution 2 panels. It
 * also loads dictionary lists for the document date and binds each control to the TD or to one of
 * its sub-objects. Focus handlers, F2 through ClassKeyDown and OpenGraf, and hyperlinks all lead
 * to Open_* methods. Each Open_* method pushes an editor onto fLayerManager unless an editor of
 * that type is already the active layer. LayerManager must be assigned before DataSource and
 * before focus enters the form, because both paths read it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Transit;
using CommonControl;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid.LookUp;
using RepoLibrary;
using Sector.Core;
namespace Transit
{
    /// <summary>
    /// Interaction logic for MainTTD.xaml
    /// </summary>
    public partial class MainTTD : UserControl
    {
        public MainTTD()
        {
            InitializeComponent();
            // gA2 is later bound to gA.Date. Setting NullValue to DateTime.MinValue makes the
            // editor treat that value as its null value, so an unset date does not appear as the
            // minimum date.
            gA2.NullValue=DateTime.MinValue;
            // The transition-period flag is read once here and again in DataSourceChanged to
            // decide IsExpanded. Hidden, unlike Collapsed, keeps the expander's layout space
            // reserved.
            expander1.Visibility = AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateTD507 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Passed as AddedText to every HLTextBox that DataSourceChanged configures.
        /// </summary>
        const string ADDED_TEXT = " см. доп. №00 на 00 л.";
	    const string templateMain = "ТД основной лист";
        const Key KeyInnerTab = Key.Return;

        /// <summary>
        /// The public field and the property share one reference. DataSourceChanged copies it into
        /// tdGoods when a TD is assigned. Every focus handler and Open_* method reads DoBack or
        /// ActiveLayer from it, so it has to be set first.
        /// </summary>
        public Broker.LayerManager fLayerManager;
        public Broker.LayerManager LayerManager { get { return fLayerManager; } set{fLayerManager = value;}}

        /// <summary>
        /// Reads the control's Tag, which is separate from the DataSource dependency property. The
        /// result is null whenever Tag holds anything other than a TD. data_PropertyChanged depends
        /// on this value.
        /// </summary>
        public TD Data { get { return this.Tag as TD; } }

        /// <summary>
        /// Registered in the static constructor. Its change callback does all of the wiring between
        /// a TD and the controls.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        static MainTTD()
        {
            // WPF calls DataSourceChanged only when the stored value actually changes, so
            // assigning the same TD a second time does not rebind anything.
            var pm = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(TD), typeof(MainTTD), pm);
        }

        /// <summary>
        /// The steps run in this order: subscribe to the TD's events, set visibility by Resolution,
        /// load dictionaries for the document date, create bindings, hook the g55 list changes, set
        /// the expander state and apply the Autocalc styles. Each binding takes its Source object
        /// at this moment. A sub-object that the TD replaces later is therefore not followed unless
        /// the binding is rebuilt, as InitBindingG55 does for g55.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var maintt = (MainTTD)sender;
            var newtd = (TD)e.NewValue;
            // The new value is dereferenced at once, so DataSource is expected to receive a TD,
            // not null. The handlers are attached to the newly assigned TD.
            newtd.ResetGoodyBindings += maintt.data_ResetGoodyBindings;
            newtd.DateCalculateChanging += maintt.data_DateCalculateChanging;
            newtd.PropertyChanged += maintt.data_PropertyChanged;
            // When IsMDP() is true, expander_mdp is both shown and opened; otherwise it is
            // collapsed.
            maintt.expander_mdp.Visibility = newtd.IsMDP() ? Visibility.Visible : Visibility.Collapsed;
            maintt.expander_mdp.IsExpanded = newtd.IsMDP();
            // опорный лист в виде разных панелей и полей
            maintt.g1_2.Visibility = newtd.Resolution == 1 ? Visibility.Visible : Visibility.Collapsed;
            // Each panel is tied to Resolution 1 or Resolution 2, so any other value collapses all
            // of them. For example, Resolution 2 shows g1_2_r2, g9_1, g14_1, cnv18_r2, cnv20,
            // chkPTDSign, cnv50_r2, g51_1 and cnv52_r2. It collapses g1_2, cnv18_r1, cnv21, g25,
            // cnv50_r1 and cnv52_r1.
            maintt.g1_2_r2.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.txt9.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.g9_1.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.txt14.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.g14_1.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.cnv18_r1.Visibility = newtd.Resolution == 1 ? Visibility.Visible : Visibility.Collapsed;
            maintt.cnv18_r2.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.cnv20.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.cnv21.Visibility = newtd.Resolution == 1 ? Visibility.Visible : Visibility.Collapsed;
            maintt.txt25.Visibility = newtd.Resolution == 1 ? Visibility.Visible : Visibility.Collapsed;
            maintt.g25.Visibility = newtd.Resolution == 1 ? Visibility.Visible : Visibility.Collapsed;
            maintt.chkPTDSign.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.cnv50_r1.Visibility = newtd.Resolution == 1 ? Visibility.Visible : Visibility.Collapsed;
            maintt.cnv50_r2.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.txt51.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.g51_1.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;
            maintt.cnv52_r1.Visibility = newtd.Resolution == 1 ? Visibility.Visible : Visibility.Collapsed;
            maintt.cnv52_r2.Visibility = newtd.Resolution == 2 ? Visibility.Visible : Visibility.Collapsed;

            // This one template is shared as PrintTemplate by every HLTextBox configured below.
            var direction = AppData.Report.GetTemplate(4);
            // Every dictionary in this method is requested as of this date, so the lists follow
            // the document's date and not the current date.
            var dateOnDoc = GTDService.GetDocumentDate(newtd);

            // The list is sorted by Name, and the same list instance feeds both g17 and g15.
            var countryList = AppData.Dictionarys.GetDictionary(1, dateOnDoc).List.Cast<sprCountryRec>().OrderBy(s => s.Name).ToList();
            maintt.g17.ItemsSource = countryList;
            maintt.g15.ItemsSource= countryList;

            Binding binding;
            // OneWay bindings such as this one display values that the TD keeps itself, including
            // numbers, counts and derived names. The control cannot write them back.
            binding = new Binding("NumID");
            binding.Source = newtd;
            binding.Mode = BindingMode.OneWay;
            maintt.txtNumID.SetBinding(TextBlock.TextProperty, binding);
            // Графа 43
            binding = new Binding("TO");
            // The Source is the gA object present now. If the TD later replaces gA, gA1, gA2 and
            // gA3 stay attached to the old instance.
            binding.Source = newtd.gA;
            binding.Mode = BindingMode.TwoWay;
            maintt.gA1.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 44
            binding = new Binding("Date");
            binding.Source = newtd.gA;
            binding.Mode = BindingMode.TwoWay;
            maintt.gA2.SetBinding(DateEditor.EditValueProperty, binding);
            // Графа 44
            binding = new Binding("Num");
            binding.Source = newtd.gA;
            binding.Mode = BindingMode.TwoWay;
            maintt.gA3.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 1(1)
            binding = new Binding("DirectionName");
            binding.Source = newtd.Regime;
            binding.Mode = BindingMode.OneWay;
            maintt.g1_1.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 1(2)
            binding = new Binding("RegimeCode");
            binding.Source = newtd.Regime;
            binding.Mode = BindingMode.TwoWay;
            maintt.g1_2.SetBinding(TextEdit.EditValueProperty, binding);

            // g1_2_r2 receives items and a binding only in Resolution 2. In any other Resolution
            // it stays collapsed and unbound.
            if (newtd.Resolution == 2)
            {
                var spr=AppData.Dictionarys.GetDictionary(69, dateOnDoc);
                // A blank Code/Name entry heads the list so that no feature can be selected. The
                // dictionary records follow, ordered by Code.
                var list = new List<sprTransitMovementFeaturesRec>() { new sprTransitMovementFeaturesRec() { Code = "", Name = "" } };
                list.AddRange((spr.List as IEnumerable<sprTransitMovementFeaturesRec>).OrderBy(x => x.Code));
                maintt.g1_2_r2.ItemsSource = list;
                binding = new Binding("MovementFeature");
                binding.Source = newtd;
                binding.Mode = BindingMode.TwoWay;
                // PropertyChanged pushes each selection to MovementFeature immediately, without
                // waiting for focus to leave the lookup.
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                maintt.g1_2_r2.SetBinding(DevExpress.Xpf.Grid.LookUp.LookUpEdit.EditValueProperty, binding);
            }
            // g1_3's list is reloaded by data_DateCalculateChanging when the calculation date
            // changes. UserControl_Loaded checks it to decide where focus starts.
            maintt.g1_3.ItemsSource = AppData.Dictionarys.GetDictionary(27, dateOnDoc).List;
            binding = new Binding("Feature");
            binding.Source = newtd.Regime;
            binding.Mode = BindingMode.TwoWay;
            maintt.g1_3.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 2
            binding = new Binding("StringValue");
            binding.Source = newtd.g2;
            binding.Mode = BindingMode.TwoWay;
            // Each HLTextBox gets the shared template, a component name and ADDED_TEXT, along with
            // a TwoWay binding to the StringValue of its sub-object.
            maintt.g2_1.PrintTemplate = direction;
            maintt.g2_1.ComponentName = "G2";
            maintt.g2_1.AddedText = ADDED_TEXT;
            maintt.g2_1.SetBinding(HLTextBox.TextProperty, binding);
            // Графа 3(1)
            binding = new Binding("DocumentNum");
            binding.Source = newtd;
            binding.Mode = BindingMode.OneWay;
            maintt.g3_1.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 3(2)
            binding = new Binding("DocumentCount");
            binding.Source = newtd;
            binding.Mode = BindingMode.OneWay;
            maintt.g3_2.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 4(1)
            binding = new Binding("g4_1");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            maintt.g4.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 4(2)
            binding = new Binding("g4_2");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            maintt.g4_1.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 5
            binding = new Binding("GoodyCount");
            binding.Source = newtd;
            binding.Mode = BindingMode.OneWay;
            maintt.g5.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 6
            binding = new Binding("g6");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            // g6 is a NoSpinTextEdit. SetAutocalc switches its style according to Autocalc.
            maintt.g6.SetBinding(NoSpinTextEdit.EditValueProperty, binding);
            // признак ПТД
            binding = new Binding("PTDSign");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            // This binding is created in every Resolution, but chkPTDSign is visible only in
            // Resolution 2.
            maintt.chkPTDSign.SetBinding(CheckBox.IsCheckedProperty, binding);

            binding = new Binding("StringValue");
            binding.Source = newtd.g8;
            binding.Mode = BindingMode.TwoWay;
            maintt.g8_1.PrintTemplate = direction;
            maintt.g8_1.ComponentName = "G8";
            maintt.g8_1.AddedText = ADDED_TEXT;
            maintt.g8_1.SetBinding(HLTextBox.TextProperty, binding);

            // гр 9
            binding = new Binding("StringValue");
            binding.Source = newtd.g9;
            binding.Mode = BindingMode.TwoWay;
            maintt.g9_1.PrintTemplate = direction;
            maintt.g9_1.ComponentName = "G8";
            maintt.g9_1.AddedText = ADDED_TEXT;
            maintt.g9_1.SetBinding(HLTextBox.TextProperty, binding);


            binding = new Binding("StringValue");
            binding.Source = newtd.g14;
            binding.Mode = BindingMode.TwoWay;
            maintt.g14_1.PrintTemplate = direction;
            maintt.g14_1.ComponentName = "G8";
            maintt.g14_1.AddedText = ADDED_TEXT;
            maintt.g14_1.SetBinding(HLTextBox.TextProperty, binding);

            // Графа 15
            binding = new Binding("Name");
            binding.Source = newtd.g15;
            binding.Mode = BindingMode.TwoWay;
            maintt.g15.SetBinding(TextEdit.EditValueProperty, binding);
            // g15 edits the g15 object's Name and g15a edits its Code, so both controls write into
            // one object.
            binding = new Binding("Code");
            binding.Source = newtd.g15;
            binding.Mode = BindingMode.TwoWay;
            maintt.g15a.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 17
            binding = new Binding("Name");
            binding.Source = newtd.g17;
            binding.Mode = BindingMode.TwoWay;
            maintt.g17.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("Code");
            binding.Source = newtd.g17;
            binding.Mode = BindingMode.TwoWay;
            maintt.g17a.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 18
            binding = new Binding("StringValue");
            binding.Source = newtd.g18;
            binding.Mode = BindingMode.TwoWay;
            maintt.g18_1.PrintTemplate = direction;
            maintt.g18_1.ComponentName = "G18R1";
            maintt.g18_1.AddedText = ADDED_TEXT;
            maintt.g18_1.SetBinding(HLTextBox.TextProperty, binding);
            // g18_2 edits the CountryCode of the same g18 object whose StringValue is in g18_1.
            // g25 further down also binds to g18.
            binding = new Binding("CountryCode");
            binding.Source = newtd.g18;
            binding.Mode = BindingMode.TwoWay;
            maintt.g18_2.SetBinding(TextEdit.EditValueProperty, binding);
            //r2
            binding = new Binding("StringValue");
            // The Resolution 2 text lives in the separate g18_r2 object and its own control. Both
            // g18 bindings are created whatever the Resolution; only visibility differs.
            binding.Source = newtd.g18_r2;
            binding.Mode = BindingMode.TwoWay;
            maintt.g18_1_r2.PrintTemplate = direction;
            maintt.g18_1_r2.ComponentName = "G18R1";
            maintt.g18_1_r2.AddedText = ADDED_TEXT;
            maintt.g18_1_r2.SetBinding(HLTextBox.TextProperty, binding);

            // Графа 19
            binding = new Binding("g19");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            maintt.g19.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 20
            binding = new Binding("StringValue");
            binding.Source = newtd.g20;
            binding.Mode = BindingMode.TwoWay;
            maintt.g20_1.PrintTemplate = direction;
            maintt.g20_1.ComponentName = "G21R1";
            maintt.g20_1.AddedText = ADDED_TEXT;
            maintt.g20_1.SetBinding(HLTextBox.TextProperty, binding);
            // Графа 21(1)
            binding = new Binding("StringValue");
            binding.Source = newtd.g21;
            binding.Mode = BindingMode.TwoWay;
            maintt.g21_1.PrintTemplate = direction;
            maintt.g21_1.ComponentName = "G21R1";
            maintt.g21_1.AddedText = ADDED_TEXT;
            maintt.g21_1.SetBinding(HLTextBox.TextProperty, binding);
            // Графа 21(2)
            binding = new Binding("CountryCode");
            binding.Source = newtd.g21;
            binding.Mode = BindingMode.TwoWay;
            maintt.g21_2.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 22(1)
            if (newtd.Regime.Direction == Direction.Export)
            {
                // For Export, both g22 editors get disabled styles and g22_2 gets FormatValue
                // "000"; otherwise the format is cleared. SetAutocalc at the end of this method
                // reassigns g22_2.Style, so only g22_1 is sure to keep the Export style. With
                // Autocalc off, g22_2 ends up with GTDTextEdit.
                maintt.g22_1.Style = (Style)maintt.FindResource("GTDTextEditDisable");
                maintt.g22_2.Style = (Style)maintt.FindResource("NumericEditDisable");
                maintt.g22_2.FormatValue = "000";
            }
            else
            {
                maintt.g22_2.FormatValue = null;
            }
            binding = new Binding("Code");
            // g22 is cast to Money to reach Currency. This Currency instance becomes the source,
            // and linkG22_Click passes the same instance to the dictionary.
            binding.Source = ((Money)newtd.g22).Currency;
            binding.Mode = BindingMode.TwoWay;
            maintt.g22_1.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("Count");
            binding.Source = newtd.g22;
            binding.Mode = BindingMode.TwoWay;
            maintt.g22_2.SetBinding(NumericEdit.EditValueProperty, binding);
            // признак автопостроения граф 5 и 13
            binding = new Binding("Autocalc");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            // chkAutocalc writes Autocalc back to the TD. If the TD raises PropertyChanged for
            // Autocalc, data_PropertyChanged restyles g6 and g22_2.
            maintt.chkAutocalc.SetBinding(CheckBox.IsCheckedProperty, binding);
            // Графа 25(1)
            binding = new Binding("TransportModeCode");
            binding.Source = newtd.g18;
            binding.Mode = BindingMode.TwoWay;
            // g25 edits a property of g18, not of the TD. For the same reason linkG25_Click passes
            // g18 to its dictionary.
            maintt.g25.SetBinding(TextEdit.EditValueProperty, binding);
            // Таблицы товаров
            maintt.tdGoods.LayerManager = maintt.LayerManager;
            maintt.tdGoods.DataSource = newtd.Goodys[0];

            // Графа 50
            binding = new Binding("StringValue");
            binding.Source = newtd.g50;
            binding.Mode = BindingMode.TwoWay;
            maintt.g50.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("PlaceInfo");
            binding.Source = newtd.g50;
            binding.Mode = BindingMode.OneWay;
            maintt.g50_3.SetBinding(TextEdit.EditValueProperty, binding);
            //r2
            binding = new Binding("StringValue");
            binding.Source = newtd.g50_r2;
            binding.Mode = BindingMode.TwoWay;
            maintt.g50_r2.SetBinding(TextEdit.EditValueProperty, binding);

            //Графа 51
            binding = new Binding("StringValue");
            binding.Source = newtd.g51_r2;
            binding.Mode = BindingMode.TwoWay;
            maintt.g51_1.SetBinding(TextEdit.EditValueProperty, binding);

            // StringValue is recomputed before the binding is made, so g52 starts from a value
            // derived from the current list contents.
            newtd.g52List.ReCalcStringValue();
            binding = new Binding("StringValue");
            binding.Source = newtd.g52List;
            binding.Mode = BindingMode.TwoWay;
            maintt.g52.PrintTemplate = direction;
            maintt.g52.ComponentName = "G52R1";
            maintt.g52.AddedText = ADDED_TEXT;
            maintt.g52.SetBinding(HLTextBox.TextProperty, binding);

            // MeasureCode is derived from g52List and only displayed.
            binding = new Binding("MeasureCode");
            binding.Source = newtd.g52List;
            binding.Mode = BindingMode.OneWay;
            maintt.g52_2.SetBinding(TextEdit.EditValueProperty, binding);

            binding = new Binding("StringValue");
            binding.Source = newtd.g52_r2;
            binding.Mode = BindingMode.TwoWay;
            // Bound to Text, not to EditValue like the other TextEdit fields.
            maintt.g52_r2.SetBinding(TextEdit.TextProperty, binding);

            // g53 is a single control whose source depends on Resolution: g53_r2 for 2 and g53 for
            // any other value. canvas53_GotKeyboardFocus and Hyperlink_Click_1 choose the matching
            // editor by the same test.
            if (newtd.Resolution == 2)
            {
                binding = new Binding("StringValue");
                binding.Source = newtd.g53_r2;
                binding.Mode = BindingMode.TwoWay;
                maintt.g53.PrintTemplate = direction;
                maintt.g53.ComponentName = "G53";
                maintt.g53.AddedText = ADDED_TEXT;
                maintt.g53.SetBinding(HLTextBox.TextProperty, binding);
            }
            else
            {
                binding = new Binding("StringValue");
                binding.Source = newtd.g53;
                binding.Mode = BindingMode.TwoWay;
                maintt.g53.PrintTemplate = direction;
                maintt.g53.ComponentName = "G53";
                maintt.g53.AddedText = ADDED_TEXT;
                maintt.g53.SetBinding(HLTextBox.TextProperty, binding);
            }
            //Графа 54
            binding = new Binding("gC");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            maintt.gC.SetBinding(TextEdit.EditValueProperty, binding);
            // Графа 55
            newtd.g55.List.ListChanged += (o, args) => InitBindingG55(newtd, maintt);
            newtd.g55_r2.List.ListChanged += (o, args) => InitBindingG55(newtd, maintt);
            // This is the initial binding. Further calls happen only when one of the two lists
            // raises ListChanged.
            InitBindingG55(newtd, maintt );
            // признак предполагаемой даты прибытия
            maintt.eDateExpectedArrival.NullValue = DateTime.MinValue;
            binding = new Binding("DateExpectedArrival");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            maintt.eDateExpectedArrival.SetBinding(DateEditor.EditValueProperty, binding);
            binding = new Binding("TimeExpectedArrival");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            // TimeExpectedArrival is nullable, as the HasValue test below shows. An empty time
            // therefore counts as unset.
            maintt.eTimeExpectedArrival.SetBinding(DateEditor.EditValueProperty, binding);
            // Пункт пропуска
            binding = new Binding("Code");
            // Three fields of PBBorderCustoms are bound here. OpenSpr passes this same object to
            // its dictionary.
            binding.Source = newtd.PBBorderCustoms;
            binding.Mode = BindingMode.TwoWay;
            maintt.eBorderCustomsCode.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("Name");
            binding.Source = newtd.PBBorderCustoms;
            binding.Mode = BindingMode.TwoWay;
            maintt.eBorderCustomsName.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("CountryCode");
            binding.Source = newtd.PBBorderCustoms;
            binding.Mode = BindingMode.TwoWay;
            // Right after these bindings, expander1 opens only when the transition flag is on and
            // at least one value is present. The values are a date other than MinValue, a time
            // with a value, or a non-empty PBBorderCustoms. With the flag off it is always closed.
            // Opening it raises Expanded, which enlarges the layout.
            maintt.eBorderCustomsCountryCode.SetBinding(TextEdit.EditValueProperty, binding);

            // раскрытый или закрытый экспандер для признака предполагаемой даты прибытия
            maintt.expander1.IsExpanded = (AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateTD507) ?
                                      newtd.DateExpectedArrival != DateTime.MinValue || newtd.TimeExpectedArrival.HasValue || !newtd.PBBorderCustoms.IsEmpty :
                                      false;

            // Applied last, so the styles of g6 and g22_2 reflect the TD's current Autocalc. For
            // g22_2 this overrides the Export style set earlier.
            maintt.SetAutocalc(newtd.Autocalc);
        }

	    /// <summary>
	    /// Rebinds the g55 controls to Transport1 and Transport2 of g55_r2 in Resolution 2, or of
	    /// g55 otherwise. It then binds the MDP fields, which do not depend on Resolution. Each
	    /// SetBinding replaces the earlier binding on that property, so repeated calls leave one
	    /// binding per property.
	    /// </summary>
	    private static void InitBindingG55(TD newtd, MainTTD maintt)
	    {
		    Binding binding;
            if (newtd.Resolution == 2)
            {
                binding = new Binding("PlaceInfo");
                binding.Source = newtd.g55_r2.Transport1;
                binding.Mode = BindingMode.OneWay;
                maintt.g55_1.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("PlaceInfo");
                binding.Source = newtd.g55_r2.Transport2;
                binding.Mode = BindingMode.OneWay;
                maintt.g55_3.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("TransportInfo");
                binding.Source = newtd.g55_r2.Transport1;
                binding.Mode = BindingMode.OneWay;
                maintt.g55_2.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("TransportInfo");
                binding.Source = newtd.g55_r2.Transport2;
                binding.Mode = BindingMode.OneWay;
                maintt.g55_4.SetBinding(TextEdit.EditValueProperty, binding);
                // Данные о контейнерах опустить
                maintt.cb55_1.SetValue(TextEdit.EditValueProperty, null);
                maintt.cb55_2.SetValue(TextEdit.EditValueProperty, null);
                // In Resolution 2 the check boxes are bound to Container. The other branch binds
                // them to IsContainer and also binds container numbers to cb55_1 and cb55_2.
                binding = new Binding("Container");
                binding.Source = newtd.g55_r2.Transport1;
                binding.Mode = BindingMode.TwoWay;
                maintt.checkEdit1.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("Container");
                binding.Source = newtd.g55_r2.Transport2;
                binding.Mode = BindingMode.TwoWay;
                maintt.checkEdit2.SetBinding(TextEdit.EditValueProperty, binding);
            }
            else
            {
                binding = new Binding("PlaceInfo");
                binding.Source = newtd.g55.Transport1;
                binding.Mode = BindingMode.OneWay;
                maintt.g55_1.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("PlaceInfo");
                binding.Source = newtd.g55.Transport2;
                binding.Mode = BindingMode.OneWay;
                maintt.g55_3.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("TransportInfo");
                binding.Source = newtd.g55.Transport1;
                binding.Mode = BindingMode.OneWay;
                maintt.g55_2.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("TransportInfo");
                binding.Source = newtd.g55.Transport2;
                binding.Mode = BindingMode.OneWay;
                maintt.g55_4.SetBinding(TextEdit.EditValueProperty, binding);
                // Container numbers can be edited here (TwoWay), while the place and transport
                // info stay display-only.
                binding = new Binding("ContainerNumber");
                binding.Source = newtd.g55.Transport1;
                binding.Mode = BindingMode.TwoWay;
                maintt.cb55_1.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("ContainerNumber");
                binding.Source = newtd.g55.Transport2;
                binding.Mode = BindingMode.TwoWay;
                maintt.cb55_2.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("IsContainer");
                binding.Source = newtd.g55.Transport1;
                binding.Mode = BindingMode.TwoWay;
                maintt.checkEdit1.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("IsContainer");
                binding.Source = newtd.g55.Transport2;
                binding.Mode = BindingMode.TwoWay;
                maintt.checkEdit2.SetBinding(TextEdit.EditValueProperty, binding);
            }

            // The MDP fields are bound to the TD itself, so rebinding them on every list change
            // gives the same result each time.
            binding = new Binding("MDP_NUM");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            maintt.mdp_num.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("MDP_date");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            maintt.mdp_date.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("MDP_numPage");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            maintt.mdp_numpage.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("MDP_owner");
            binding.Source = newtd;
            binding.Mode = BindingMode.TwoWay;
            maintt.mdp_owner.SetBinding(TextEdit.EditValueProperty, binding);
        }
        /// <summary>
        /// Reacts only to the Autocalc property. The value is read from Data, that is from Tag, so
        /// Tag must hold the same TD as DataSource for the styles to follow the check box.
        /// </summary>
        private void data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Autocalc")
            {
                this.SetAutocalc(this.Data.Autocalc);
            }
        }
        /// <summary>
        /// When enabled, g22_2 gets NumericEditDisable and g6 gets GTDTextEditDisable. When
        /// disabled, both get GTDTextEdit. FindResource throws if a key cannot be resolved from
        /// this control.
        /// </summary>
        void SetAutocalc(bool enabled)
        {
            var numer2 = this.FindResource("NumericEditDisable") as Style;
	        var GTDsingleLineStyleDisable = this.FindResource("GTDTextEditDisable") as Style;
            var codes = this.FindResource("GTDTextEdit") as Style;
            if (enabled)
            {
                this.g22_2.Style = numer2;
                this.g6.Style = GTDsingleLineStyleDisable;
            }
            else
            {
                this.g22_2.Style = codes;
                this.g6.Style = codes;
            }
        }
        /// <summary>
        /// Vetoes a calculation date later than AppData.ActiveKey.StopDate by setting Cancel and
        /// showing a message. A date equal to StopDate passes. For example, a NewDate one day after
        /// StopDate is cancelled.
        /// </summary>
        void data_DateCalculateChanging(object sender, DateCalculateChangingEventArgs e)
        {
            if (e.NewDate > AppData.ActiveKey.StopDate)
            {
                e.Cancel = true;
                MessageBox.Show("Невозможно установить дату расчета, больше чем дата окончания действия программы.", "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // Whenever DataSource is set, g1_3 is reloaded from the dictionary for e.NewDate. This
            // step runs whether or not Cancel was set above.
            if (this.DataSource != null)
			{
                this.g1_3.ItemsSource = AppData.Dictionarys.GetDictionary(27, e.NewDate).List;
            }
        }

        /// <summary>
        /// Raised by the TD to point the goods grid at its first goods item again. If Goodys is
        /// empty, the grid keeps its previous source.
        /// </summary>
        void data_ResetGoodyBindings(object sender, EventArgs e)
        {
           if( this.DataSource.Goodys.Count > 0 )
               this.tdGoods.DataSource = this.DataSource.Goodys[0];
        }
        /// <summary>
        /// CLR wrapper over DataSourceProperty. WPF bindings and XAML set the dependency property
        /// directly and skip this wrapper, so all the logic lives in DataSourceChanged.
        /// </summary>
        public TD DataSource
        {
            get { return this.GetValue(DataSourceProperty) as TD; }
            set { this.SetValue(DataSourceProperty, value); }
        }
        #region GotKeyboardFocus
        
	    /// <summary>
	    /// Opens the g2 editor only when focus landed on the control named g2_1 and
	    /// fLayerManager.DoBack is false. OpenGraf calls this method with null arguments, which it
	    /// never reads.
	    /// </summary>
	    private void canvas2_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack && Keyboard.FocusedElement is FrameworkElement
                && ((FrameworkElement)Keyboard.FocusedElement).Name == "g2_1")
            {
                Open_G2(); 
            }
        }

        /// <summary>
        /// In Resolution 2, eG2_r2 receives the current g2 object through SetDataSource. For any
        /// other Resolution, eG2_2 is bound TwoWay to DataSource.g2, so a replaced g2 reaches that
        /// editor. The ActiveLayer type check stops a second identical layer being pushed when
        /// focus returns to g2_1. After AddLayer, focus moves to the editor's DefaultElement inside
        /// the editor's focus scope.
        /// </summary>
        void Open_G2()
        {
            if (DataSource.Resolution == 2)
            {
                if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG2_r2))
                {
                    var frm= new Broker.Transit.eG2_r2();
	                frm.SetDataSource(DataSource.g2);
                    fLayerManager.AddLayer(67, 41, frm, g2_1);
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
                }
            }
            else
            {
                if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG2_2))
                {
                    var frm = new Broker.Transit.eG2_2();
                    var binding = new Binding("g2");
                    binding.Source = DataSource;
                    binding.Mode = BindingMode.TwoWay;
                    frm.SetBinding(Broker.Transit.eG2_2.DataSourceProperty, binding);
                    fLayerManager.AddLayer(67, 41, frm, g2_1);
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
                }
            }
        }

        private void canvasOsn_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

		/// <summary>
		/// Same guard as canvas2_GotKeyboardFocus, tested against the name g8_1.
		/// </summary>
		private void canvas8_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack && Keyboard.FocusedElement is FrameworkElement 
                && ((FrameworkElement)Keyboard.FocusedElement) != null 
                && ((FrameworkElement)Keyboard.FocusedElement).Name == "g8_1")
            {
                Open_G8();
            }
        }

        /// <summary>
        /// Mirrors Open_G2 for g8: eG8_r2 with SetDataSource in Resolution 2, and eG8_2 bound
        /// TwoWay to DataSource.g8 otherwise. Both are anchored to g8_1.
        /// </summary>
        void Open_G8()
        {
            if (DataSource.Resolution == 2)
            {
                if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG8_r2))
                {
                    var frm = new Broker.Transit.eG8_r2();
                    frm.SetDataSource(DataSource.g8);
                    fLayerManager.AddLayer(67, 156, frm, g8_1);
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
                }
            }

            else
            {
                if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG8_2))
                {
                    var frm = new Broker.Transit.eG8_2();
                    var binding = new Binding("g8");
                    binding.Source = DataSource;
                    binding.Mode = BindingMode.TwoWay;
                    frm.SetBinding(Broker.Transit.eG8_2.DataSourceProperty, binding);
                    fLayerManager.AddLayer(67, 156, frm, g8_1);
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
                }
            }
        }

        private void canvas18_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                // Focus that is not on a FrameworkElement is ignored; when called from OpenGraf with
                // null arguments it still reads Keyboard.FocusedElement, that is, the control that
                // received F2.
                var frm = Keyboard.FocusedElement as FrameworkElement;
                // Dispatches on the focused control's name: g18_1 opens eG18_2 and g18_1_r2 opens
                // eG18_r2. Any other name does nothing.
                if (frm != null && frm.Name == "g18_1")
                    Open_G18();
                else if (frm != null && frm.Name == "g18_1_r2")
                    Open_G18_r2();
            }
        }

        /// <summary>
        /// Has only the eG18_2 variant, bound TwoWay to DataSource.g18. Hyperlink_Click_8 calls it
        /// directly, without the DoBack and name checks.
        /// </summary>
        void Open_G18()
		{
			if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG18_2))
			{
				var frm = new Broker.Transit.eG18_2();
				var binding = new Binding("g18");
				binding.Source = DataSource;
				binding.Mode = BindingMode.TwoWay;
				frm.SetBinding(Broker.Transit.eG18_2.DataSourceProperty, binding);
				fLayerManager.AddLayer(67, 345, frm, g18_1);
				FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
			}
		}

        /// <summary>
        /// Dispatches by name: g21_1 goes to Open_G21 and g20_1 goes to Open_G20.
        /// </summary>
        private void canvas21_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                var frm = Keyboard.FocusedElement as FrameworkElement;
                if (frm != null && frm.Name == "g21_1")
                    Open_G21();
                else if (frm != null && frm.Name == "g20_1")
                    Open_G20();
            }
        }

        /// <summary>
        /// eG21_2 is bound TwoWay to DataSource.g21 and anchored to g21_1. The ActiveLayer check
        /// prevents a duplicate layer.
        /// </summary>
        void Open_G21()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG21_2))
            {
                var frm = new Broker.Transit.eG21_2();
                var binding = new Binding("g21");
                binding.Source = DataSource;
                binding.Mode = BindingMode.TwoWay;
                frm.SetBinding(Broker.Transit.eG21_2.DataSourceProperty, binding);
                fLayerManager.AddLayer(67, 384, frm, g21_1);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }

        /// <summary>
        /// Gets dictionary 1 for the document date and calls Exec with the g15 object, the one that
        /// g15 and g15a are bound to.
        /// </summary>
        private void linkG15_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var globalSpr = AppData.Dictionarys.GetDictionary(1, date);
            globalSpr.Exec(DataSource.g15);
        }
        /// <summary>
        /// Makes the same call as linkG15_Click; both links act on g15.
        /// </summary>
        private void linkG15a_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var globalSpr = AppData.Dictionarys.GetDictionary(1, date);
            globalSpr.Exec(DataSource.g15);
        }

        /// <summary>
        /// Gets dictionary 1 for the document date and calls Exec with g17, the object behind g17
        /// and g17a. linkG17_Click makes the same call.
        /// </summary>
        private void linkG17a_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var globalSpr = AppData.Dictionarys.GetDictionary(1, date);
            globalSpr.Exec(DataSource.g17);
        }
        private void linkG17_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var globalSpr = AppData.Dictionarys.GetDictionary(1, date);
            globalSpr.Exec(DataSource.g17);
        }
        /// <summary>
        /// Calls Exec with the Currency of g22, cast to Money. g22_1 is bound to this same object.
        /// </summary>
        private void linkG22_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var globalSpr = AppData.Dictionarys.GetDictionary(12, date);
            globalSpr.Exec(((Money)DataSource.g22).Currency);
        }

        /// <summary>
        /// Acts on the g42 currency of the first goods item, so Goodys must not be empty.
        /// </summary>
        private void linkG42_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var globalSpr = AppData.Dictionarys.GetDictionary(12, date);
            globalSpr.Exec(DataSource.Goodys[0].g42.Currency);
        }

        /// <summary>
        /// Passes g18 because g25 edits g18.TransportModeCode.
        /// </summary>
        private void linkG25_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var globalSpr = AppData.Dictionarys.GetDictionary(13, date);
            globalSpr.Exec(DataSource.g18);
        }
        #endregion

        #region KeyDown

        private void gridControl1_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }
        /// <summary>
        /// Attached to the field editors. Return moves focus to the next element, and F2 opens that
        /// field's editor through OpenGraf. Both keys are marked handled so the editor does not
        /// process them as well. All other keys pass through unchanged.
        /// </summary>
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                OpenGraf(sender);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Maps the control that received F2 to the handler for its field. Handlers get null sender
        /// and args because they read Keyboard.FocusedElement instead. Controls not listed here do
        /// nothing on F2. Several controls share one handler; for example, g22_1 and g22_2 both
        /// open the currency dictionary.
        /// </summary>
        void OpenGraf(object sender)
        {
            if (sender == g2_1)
                canvas2_GotKeyboardFocus(null, null);
            else if (sender == g8_1)
                canvas8_GotKeyboardFocus(null, null);
            else if (sender == g15)
                linkG15_Click(null, null);
            else if (sender == g17)
                linkG17_Click(null, null);
            else if (sender == g18_1 || sender == g18_2)
                canvas18_GotKeyboardFocus(null, null);
            else if (sender == g21_1)
                canvas21_GotKeyboardFocus(null, null);
            else if (sender == g22_1 || sender == g22_2)
                linkG22_Click(null, null);
            else if (sender == g25)
                linkG25_Click(null, null);
            else if (sender == g55_1 || sender == g55_2 || sender == cb55_1
                || sender == g55_3 || sender == g55_4 || sender == cb55_2)
                Border_GotKeyboardFocus(null, null);
            else if (sender == g50 || sender == g50_1 || sender == g50_2)
                canvas50_GotKeyboardFocus(null, null);
            else if (sender == g52)
                canvas52_GotKeyboardFocus(null, null);
            else if (sender == g53)
                canvas53_GotKeyboardFocus(null, null);
        }

        #endregion
        #region Open Graf

        /// <summary>
        /// Chooses the editor by DataContext, not by Name. A focused element whose DataContext is
        /// the g50 control opens eG50. One whose DataContext is g50_r2 opens eG50_r2.
        /// </summary>
        private void canvas50_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                var frm = Keyboard.FocusedElement as FrameworkElement;
                if (frm != null && frm.DataContext == g50)
                    Open_G50();
                else if (frm != null && frm.DataContext == g50_r2)
                    Open_G50_r2();
            }
        }
        /// <summary>
        /// eG50 receives the whole TD. After AddLayer, no element inside it is given focus.
        /// </summary>
        void Open_G50()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG50))
            {
                var frm = new Broker.Transit.eG50(DataSource);
                fLayerManager.AddLayer(61, 944, frm, g50);
            }
        }

        /// <summary>
        /// g52 is matched by name, and the Resolution 2 field by DataContext equal to the g52_r2
        /// control.
        /// </summary>
        private void canvas52_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                var frm = Keyboard.FocusedElement as FrameworkElement;
                if (frm != null && frm.Name == "g52")
                    Open_G52();
                else if (frm != null && frm.DataContext == g52_r2)
                    Open_G52_r2();
            }
        }
        /// <summary>
        /// eG52 is built on g52List, the object whose StringValue and MeasureCode feed g52 and
        /// g52_2.
        /// </summary>
        void Open_G52()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG52))
            {
                var frm = new Broker.Transit.eG52(DataSource.g52List);
                fLayerManager.AddLayer(3, 1058, frm, g52);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }

        /// <summary>
        /// Same guard as the other canvas handlers, tested against the name g53. Resolution then
        /// picks between the two g53 editors, matching the object g53 was bound to in
        /// DataSourceChanged.
        /// </summary>
        private void canvas53_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
			if (!fLayerManager.DoBack && Keyboard.FocusedElement is FrameworkElement && ((FrameworkElement)Keyboard.FocusedElement).Name == "g53")
			{
				if (DataSource.Resolution == 2)
					Open_G53_r2();
				else
					Open_G53();
			}
        }
        /// <summary>
        /// eG53 is bound TwoWay to DataSource.g53. Open_G53_r2 uses the same position and anchor
        /// for the Resolution 2 editor.
        /// </summary>
        void Open_G53()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG53))
            {
                var frm = new Broker.Transit.eG53();
                var binding = new Binding("g53");
                binding.Source = DataSource;
                binding.Mode = BindingMode.TwoWay;
                frm.SetBinding(Broker.Transit.eG53.DataSourceProperty, binding);
                fLayerManager.AddLayer(616, 1058, frm, g53);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }

        void Open_G53_r2()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG53_r2))
            {
                var frm = new Broker.Transit.eG53_r2();
                frm.SetDataSource(DataSource.g53_r2);
                fLayerManager.AddLayer(616, 1058, frm, g53);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }

        /// <summary>
        /// Selects the whole content when a TextEdit or NumericEdit receives focus, so typing
        /// replaces the value. TextEdit is tested first and returns, so a source that is both is
        /// handled once.
        /// </summary>
        private void g5_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

            if (e.Source is TextEdit)
            {
                ((BaseEdit)(e.Source as TextEdit)).SelectAll();
                return;
            }
            if (e.Source is NumericEdit)
                ((System.Windows.Controls.Primitives.TextBoxBase)(e.Source as NumericEdit)).SelectAll();
        }

		/// <summary>
		/// Opens only the eG55_2 editor, and only when the focused element's DataContext is the
		/// cb55_1 control. The Resolution 2 g55 editor opens through Hyperlink_Click_4.
		/// </summary>
		private void Border_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (!fLayerManager.DoBack && ((FrameworkElement)Keyboard.FocusedElement).DataContext == cb55_1)
				Open_G55();
		}

        /// <summary>
        /// eG55_2 gets g55 twice: through its constructor and through a TwoWay binding to
        /// DataSource.g55.
        /// </summary>
        void Open_G55()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG55_2))
            {
                var frm = new Broker.Transit.eG55_2(DataSource.g55);
	            var binding = new Binding("g55");
                binding.Source = DataSource;
                binding.Mode = BindingMode.TwoWay;
                frm.SetBinding(Broker.Transit.eG55_2.DataSourceProperty, binding);
                fLayerManager.AddLayer(3, 765, frm, g55_1);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }
        void Open_G55_r2()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG55_r2))
            {
                var frm = new Broker.Transit.eG55_r2();
                frm.SetDataSource(DataSource.g55_r2);
                fLayerManager.AddLayer(3, 765, frm, g55_1);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }

        #endregion

        /// <summary>
        /// Uses the same Resolution test as canvas53_GotKeyboardFocus, without the DoBack and focus
        /// checks.
        /// </summary>
        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            if (DataSource.Resolution == 2)
                Open_G53_r2();
            else
                Open_G53();
        }

        /// <summary>
        /// Hyperlinks call Open_* directly and skip the DoBack and focused-name tests. The
        /// ActiveLayer type check inside each Open_* method still applies.
        /// </summary>
        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            Open_G52();
        }

        /// <summary>
        /// This is the only path that chooses between the two g55 editors by Resolution.
        /// </summary>
        private void Hyperlink_Click_4(object sender, RoutedEventArgs e)
        {
            if (DataSource.Resolution == 2)
                Open_G55_r2();
            else
                Open_G55();
        }

        private void Hyperlink_Click_8(object sender, RoutedEventArgs e)
        {
            Open_G18();
        }

        private void Hyperlink_Click_9(object sender, RoutedEventArgs e)
        {
            Open_G8();
        }

        private void Hyperlink_Click_10(object sender, RoutedEventArgs e)
        {
            Open_G2();
        }

        /// <summary>
        /// If DataSource was set before loading, g1_3 already has its dictionary list and receives
        /// focus. Otherwise focus starts at gA1.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (g1_3.ItemsSource != null)
                Keyboard.Focus(g1_3);
            else
                Keyboard.Focus(gA1);
        }

        private void Hyperlink_Click_3(object sender, RoutedEventArgs e)
        {
            Open_G21();
        }

        private void Hyperlink_Click_11(object sender, RoutedEventArgs e)
        {
            Open_G50();
        }

        /// <summary>
        /// Accepts only the typed characters 0 and 1. For example, typing 2 is marked handled, so
        /// it never reaches g19.
        /// </summary>
        private void g19_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != "0" && e.Text != "1")
                e.Handled = true;
        }

        /// <summary>
        /// Set by the host. While it is null, ScrollToEnd does nothing.
        /// </summary>
        public ScrollViewer Scroll { get; set; }
        void ScrollToEnd()
        {
            if (Scroll != null)
                Scroll.ScrollToEnd();
        }

        /// <summary>
        /// Grows this control and three inner elements by fixed amounts so the expanded section
        /// fits, then scrolls the host to the end. expander1_Collapsed subtracts the same amounts,
        /// so a Height of 1000 becomes 1126 and then returns to 1000. Adding to an unset Height,
        /// which is NaN, leaves it NaN, so these elements need explicit heights. This handler also
        /// runs when DataSourceChanged sets IsExpanded to true.
        /// </summary>
        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
			this.Height += 126;
			canvasOsn.Height += 140;
			canvas26.Height += 103;
			border26.Height += 105;
            ScrollToEnd();
        }

        /// <summary>
        /// The exact inverse of expander1_Expanded. Sizes return to their start only when each
        /// expand is matched by one collapse.
        /// </summary>
        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
			this.Height -= 126;
			canvasOsn.Height -= 140;
			canvas26.Height -= 103;
			border26.Height -= 105;
        }
        /// <summary>
        /// Gets dictionary (14, 570) for the document date and calls Exec with PBBorderCustoms, the
        /// object behind the three eBorderCustoms fields. linkCodeTO_Click and linkNameTO_Click
        /// both use this method.
        /// </summary>
        void OpenSpr()
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var sprPlOut=AppData.Dictionarys.GetDictionary(14, 570, date);
            sprPlOut.Exec(DataSource.PBBorderCustoms);
        }

        private void linkCodeTO_Click(object sender, RoutedEventArgs e)
        {
            OpenSpr();
        }

        private void linkNameTO_Click(object sender, RoutedEventArgs e)
        {
            OpenSpr();
        }

        /// <summary>
        /// Back and Delete clear g1_3 to null. The key is not marked handled, so the editor still
        /// receives it.
        /// </summary>
        private void G1_3_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
	        if (e.Key == Key.Back || e.Key == Key.Delete)
	        {
		        ((BaseEdit)sender).EditValue = null;
		        return;
	        }
        }

	    /// <summary>
	    /// Focus moves to g17a only when Exec returns true; otherwise it stays where it was.
	    /// </summary>
	    private void linkG17a_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var globalSpr=AppData.Dictionarys.GetDictionary(1, date);
            if (globalSpr.Exec(DataSource.g17))
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g17a);
        }

        /// <summary>
        /// Same pattern for g15: focus moves to g15a only when Exec returns true.
        /// </summary>
        private void linkG15a_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var globalSpr = AppData.Dictionarys.GetDictionary(1, date);
            if (globalSpr.Exec(DataSource.g15))
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g15a);
        }

        /// <summary>
        /// Like OpenSpr, but it passes the extra argument "KZ" and uses gA as the target. Any
        /// exception from getting the date, getting the dictionary or calling Exec is swallowed, so
        /// a failure shows no message.
        /// </summary>
        private void Hyperlink_GASprCustomOpen_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // точка выпуска (въезда) ТО сформированных ДТ
                var doc = DataSource;
                var date = GTDService.GetDocumentDate(doc);
                var spr = AppData.Dictionarys.GetDictionary(14, 570, date, "KZ");
                spr.Exec(doc.gA);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same guard as canvas8_GotKeyboardFocus, tested against the name g14_1.
        /// </summary>
        private void canvas14_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack && Keyboard.FocusedElement is FrameworkElement && ((FrameworkElement)Keyboard.FocusedElement) != null && ((FrameworkElement)Keyboard.FocusedElement).Name == "g14_1")
            {
                Open_G14();
            }
        }

        private void Hyperlink_Click_14(object sender, RoutedEventArgs e)
        {
            Open_G14();
        }

        /// <summary>
        /// g14 has only a Resolution 2 editor, and its field g14_1 is visible only in Resolution 2.
        /// </summary>
        void Open_G14()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG14_r2))
            {
                var frm = new Broker.Transit.eG14_r2();
                frm.SetDataSource(DataSource.g14);
                fLayerManager.AddLayer(67, 270, frm, g14_1);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }

        private void link9_Click(object sender, RoutedEventArgs e)
        {
            Open_G9();
        }

        /// <summary>
        /// Same guard, tested against the name g9_1, which is also shown only in Resolution 2.
        /// </summary>
        private void canvas9_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack && Keyboard.FocusedElement is FrameworkElement && ((FrameworkElement)Keyboard.FocusedElement) != null && ((FrameworkElement)Keyboard.FocusedElement).Name == "g9_1")
            {
                Open_G9();
            }
        }

        /// <summary>
        /// eG9_r2 receives the current g9 object through SetDataSource and is anchored to g9_1.
        /// </summary>
        void Open_G9()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG9_r2))
            {
                var frm = new Broker.Transit.eG9_r2();
                frm.SetDataSource(DataSource.g9);
                fLayerManager.AddLayer(487, 156, frm, g9_1);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }

        private void Hyperlink_Click_20(object sender, RoutedEventArgs e)
        {
            Open_G20();
        }

        /// <summary>
        /// eG20_r2 is used in every Resolution. It is anchored to g20_1 at the same position that
        /// Open_G21 uses.
        /// </summary>
        void Open_G20()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG20_r2))
            {
                var frm = new Broker.Transit.eG20_r2();
                frm.SetDataSource(DataSource.g20);
                fLayerManager.AddLayer(67, 384, frm, g20_1);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }

        private void Hyperlink_Click_50_r2(object sender, RoutedEventArgs e)
        {
            Open_G50_r2();
        }

        /// <summary>
        /// eG50_r2 is anchored to g50_r2 and receives g50_r2, the object that control is bound to.
        /// </summary>
        void Open_G50_r2()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG50_r2))
            {
                var frm = new Broker.Transit.eG50_r2();
                frm.SetDataSource(DataSource.g50_r2);
                fLayerManager.AddLayer(67, 944, frm, g50_r2);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }

        /// <summary>
        /// Matches by DataContext equal to the g51_1 control, not by name.
        /// </summary>
        private void canvas51_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack && Keyboard.FocusedElement is FrameworkElement && ((FrameworkElement)Keyboard.FocusedElement).DataContext == g51_1)
            {
                Open_G51_r2();
            }
        }

        private void link51_Click(object sender, RoutedEventArgs e)
        {
	        Open_G51_r2();
        }

        /// <summary>
        /// eG_51_r2 receives g51_r2, the object bound to g51_1.
        /// </summary>
        void Open_G51_r2()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG_51_r2))
            {
                var frm = new Broker.Transit.eG_51_r2();
                frm.SetDataSource(DataSource.g51_r2);
                fLayerManager.AddLayer(483, 944, frm, g51_1);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }
        /// <summary>
        /// eG52_r2 receives g52_r2 and is anchored to the g52_r2 control. canvas52_GotKeyboardFocus
        /// and Hyperlink_Click_52_r2 reach it.
        /// </summary>
        void Open_G52_r2()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG52_r2))
            {
                var frm = new Broker.Transit.eG52_r2();
                frm.SetDataSource(DataSource.g52_r2);
                fLayerManager.AddLayer(3, 1058, frm, g52_r2);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }

        private void Hyperlink_Click_52_r2(object sender, RoutedEventArgs e)
        {
            Open_G52_r2();
        }

        private void Hyperlink_Click_18_r2(object sender, RoutedEventArgs e)
        {
            Open_G18_r2();
        }

        /// <summary>
        /// eG18_r2 receives g18_r2, the object behind g18_1_r2. It is reached by name from
        /// canvas18_GotKeyboardFocus or through Hyperlink_Click_18_r2.
        /// </summary>
        void Open_G18_r2()
        {
            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.Transit.eG18_r2))
            {
                var frm = new Broker.Transit.eG18_r2();
                frm.SetDataSource(DataSource.g18_r2);
                fLayerManager.AddLayer(67, 345, frm, g18_1_r2);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frm), frm.DefaultElement);
            }
        }
    }
}
