/*
 * Code-behind for a WPF form that edits a KTS2 document and its first goods item. It works through
 * data bindings, lookup dictionaries, modal windows and pop-up editor layers. Setting the
 * DataSource dependency property runs DataSourceChanged, which stores the control in the static
 * fThis and binds the header fields. It then calls DoLinkGoody for Goodys[0], subscribes to
 * document changes and styles fields through DoObespech. Link clicks, F2 presses routed through
 * ClassKeyUp and OpenGraf, and keyboard focus entering some fields all open editors. Many of these
 * paths pick an R2 editor when the document's resolution equals GTDService.Resolution2, and the
 * older editor otherwise. LayerManager must be assigned before any layer, focus or owner-dependent
 * path runs, because those paths use it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses;
using BaseDict;
using System.ComponentModel;
using DevExpress.Xpf.Editors;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Service;
using Broker.GTD;
using BrokerDataClasses.KTS;

namespace Broker.KTS
{
    /// <summary>
    /// Interaction logic for KTSMain2.xaml
    /// </summary>
    public partial class KTSMain2 : UserControl
    {
        /// <summary>
        /// Matches the signature of UIElement.Focus, so goody_PropertyChanged can queue g33_3.Focus
        /// on the Dispatcher as a delegate.
        /// </summary>
        private delegate bool SetFocusDelegate();

        /// <summary>
        /// The two field 33 restriction-sign editors are the text box g33_2_2 (bound to g33_1_2)
        /// and the combo CB_g33_2_2 (bound to RestrictionSign). G33PrintC decides which one gets
        /// the disabled style. DoLinkGoody later restyles CB_g33_2_2 in both of its branches, so
        /// the style set here on the combo lasts only until a DataSource is bound.
        /// </summary>
        public KTSMain2()
        {
            InitializeComponent();

            // When G33PrintC is false the text box is styled disabled; when it is true the combo
            // is. TryFindResource returns null for a missing key, which clears the Style instead
            // of throwing.
            if (!AppData.Properties.G33Property.G33PrintC)
            {
                g33_2_2.Style = (Style)this.TryFindResource("GTDTextEditDisable");
            }
            else
            {
                CB_g33_2_2.Style = (Style)this.TryFindResource("GTDTextEditDisable");
            }
        }

        #region Layer

        /// <summary>
        /// Hosts the pop-up editor layers. Its Owner becomes the owner of modal windows, DoBack
        /// suppresses layer opening in every focus handler, and the type of ActiveLayer stops a
        /// second editor of the same kind from being stacked. It stays null until the LayerManager
        /// property is set from outside.
        /// </summary>
        protected LayerManager fLayerManager = null;

        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set { fLayerManager = value; }
        }
        #endregion

        #region DataSource
        /// <summary>
        /// The registered callback DataSourceChanged runs whenever the effective value changes.
        /// Reassigning the same KTS2 instance does not rerun it.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
          "DataSource", typeof(KTS2), typeof(KTSMain2), new FrameworkPropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));

        /// <summary>
        /// Static, so it is shared by every KTSMain2 instance and holds the one whose DataSource
        /// changed last. DoObespech, DoLinkGoody and the bindings below reach controls and
        /// resources through it.
        /// </summary>
        static private KTSMain2 fThis;
        
        public KTS2 DataSource
        {
            // The "as" cast turns a value of any other type into null, and callers then fail on
            // their first member access.
            get { return this.GetValue(KTSMain2.DataSourceProperty) as KTS2; }
            set { this.SetValue(KTSMain2.DataSourceProperty, value); }
        }
        /// <summary>
        /// Does nothing beyond updating fThis when the new value is null or not a KTS2, so the
        /// controls keep their earlier bindings. Otherwise it rewires every header control to the
        /// new document and then links the first goods item.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            fThis = sender as KTSMain2;

            KTS2 f = e.NewValue as KTS2;

            if ((f != null) && (fThis != null))
            {
                // Assumes the document has at least one goods item. The handler is removed before
                // it is added so that binding the same goods item again leaves a single
                // subscription.
                KTSGoody2 goody = f.Goodys[0];
                goody.G37.PropertyChanged -= fThis.g37_PropertyChanged;
                goody.G37.PropertyChanged += fThis.g37_PropertyChanged;

                Binding b;
                // This template is used for the document-level highlighted text boxes (g2_1, g8_1,
                // g14_1, g54). DoLinkGoody uses the GTD print entry template for the goods-level
                // boxes.
                RepoLibrary.PrintTemplate template = AppData.Report.GetTemplate(PrintTemplateTypes.PrintEntryKTS);


                // Each Binding's Source is the object instance present right now, for example
                // f.DTNumber below. If a property such as DTNumber is later replaced by a new
                // object, these controls keep showing the old one until DataSource is set again.
                // TwoWay bindings write user edits back into those objects.
                b = new Binding("KTSNumber");
                b.Source = f;
                b.Mode = BindingMode.TwoWay;
                fThis.eKTSNumber.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                b = new Binding("TO");
                b.Source = f.DTNumber;
                b.Mode = BindingMode.TwoWay;
                fThis.gA1.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("Date");
                b.Source = f.DTNumber;
                b.Mode = BindingMode.TwoWay;
                fThis.gA2.SetBinding(CommonControl.DateEditor.EditValueProperty, b);

                b = new Binding("Num");
                b.Source = f.DTNumber;
                b.Mode = BindingMode.TwoWay;
                fThis.gA3.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("RegimeCode");
                b.Source = f.Regime;
                b.Mode = BindingMode.TwoWay;
                fThis.g1_2.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("G1_1");
                b.Source = f;
                b.Mode = BindingMode.TwoWay;
                fThis.g1_1.SetBinding(TextEdit.EditValueProperty, b);

                // The highlighted text box is given its print template, component name and added
                // text before the binding is attached. The same four-step pattern repeats for
                // consignee, declarant and field 54.
                b = new Binding("StringValue");
                b.Source = f.KTSCUConsignor;
                b.Mode = BindingMode.TwoWay;
                fThis.g2_1.PrintTemplate = template;
                fThis.g2_1.ComponentName = "g2";
                fThis.g2_1.AddedText = PrintGTD.AddedText;
                fThis.g2_1.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

                // BIN is bound OneWay, so the editor displays it but does not write edits back.
                b = new Binding("BINCommon");
                b.Source = f.KTSCUConsignor;
                b.Mode = BindingMode.OneWay;
                fThis.g2_2.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("StringValue");
                b.Source = f.KTSCUConsignor.ITN;
                b.Mode = BindingMode.TwoWay;
                fThis.g2_3.SetBinding(TextEdit.EditValueProperty, b);

                // Field 3 and field 5 show values the document computes (G3_1, TotalPages,
                // CorrectedGoodyCount). They are OneWay and cannot be edited from here.
                b = new Binding("G3_1");
                b.Source = f;
                b.Mode = BindingMode.OneWay;
                fThis.g3_1.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("TotalPages");
                b.Source = f;
                b.Mode = BindingMode.OneWay;
                fThis.g3_2.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("CorrectedGoodyCount");
                b.Source = f;
                b.Mode = BindingMode.OneWay;
                fThis.g5.SetBinding(TextEdit.EditValueProperty, b);

                // No Mode is set, so the default binding mode from the EditValue property metadata
                // applies, unlike the explicit modes used elsewhere.
                b = new Binding("G7");
                b.Source = f;
                fThis.g7.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("StringValue");
                b.Source = f.KTSCUConsignee;
                b.Mode = BindingMode.TwoWay;
                fThis.g8_1.PrintTemplate = template;
                fThis.g8_1.ComponentName = "g8";
                fThis.g8_1.AddedText = PrintGTD.AddedText;
                fThis.g8_1.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

                b = new Binding("BINCommon");
                b.Source = f.KTSCUConsignee;
                b.Mode = BindingMode.OneWay;
                fThis.g8_2.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("StringValue");
                b.Source = f.KTSCUConsignee.ITN;
                b.Mode = BindingMode.TwoWay;
                fThis.g8_3.SetBinding(TextEdit.EditValueProperty, b);

                // Field 12 has two TwoWay amounts, current and previous. DoObespech later switches
                // the style of the previous-amount editor g12_2.
                b = new Binding("TotalCustomsAmount");
                b.Source = f;
                b.Mode = BindingMode.TwoWay;
                fThis.g12_1.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                b = new Binding("PreviousTotalCustomsAmount");
                b.Source = f;
                b.Mode = BindingMode.TwoWay;
                fThis.g12_2.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                b = new Binding("StringValue");
                b.Source = f.KTSCUDeclarant;
                b.Mode = BindingMode.TwoWay;
                fThis.g14_1.PrintTemplate = template;
                fThis.g14_1.ComponentName = "g14";
                fThis.g14_1.AddedText = PrintGTD.AddedText;
                fThis.g14_1.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

                b = new Binding("BINCommon");
                b.Source = f.KTSCUDeclarant;
                b.Mode = BindingMode.OneWay;
                fThis.g14_2.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("StringValue");
                b.Source = f.KTSCUDeclarant.ITN;
                b.Mode = BindingMode.TwoWay;
                fThis.g14_3.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = f.DeliveryTerms;
                b.Mode = BindingMode.TwoWay;
                fThis.g20_2.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("Name");
                b.Source = f.DeliveryTerms;
                b.Mode = BindingMode.TwoWay;
                fThis.g20_3.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("PlacePer");
                b.Source = f.DeliveryTerms;
                b.Mode = BindingMode.TwoWay;
                fThis.g20_4.SetBinding(TextEdit.EditValueProperty, b);

                // Field 22 binds the amount to G22 and the currency code to the nested
                // G22.Currency. linkG22_Click edits that same Currency object in place through a
                // dictionary.
                b = new Binding("Count");
                b.Source = f.G22;
                b.Mode = BindingMode.TwoWay;
                fThis.g22_2.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = f.G22.Currency;
                b.Mode = BindingMode.TwoWay;
                fThis.g22_1.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("ContractCurrencyRate");
                b.Source = f;
                b.Mode = BindingMode.TwoWay;
                fThis.g23.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);


                b = new Binding("Code");
                b.Source = f.DealFeature;
                b.Mode = BindingMode.TwoWay;
                fThis.g24_1.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("Name");
                b.Source = f.DealFeature;
                b.Mode = BindingMode.TwoWay;
                fThis.g24_2.SetBinding(TextEdit.EditValueProperty, b);


                // The grid gets the list instance directly rather than through a binding.
                // Replacing f.GB or f.GB.List later is not reflected until DataSource changes.
                fThis.GridB.ItemsSource = f.GB.List;

                b = new Binding("TotalAmount");
                b.Source = f.GB;
                b.Mode = BindingMode.OneWay;
                fThis.eGBTotal.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                // Field 54 is OneWay. It is edited through the eG54 layers opened by Open54, not
                // by typing.
                b = new Binding("StringValue");
                b.Source = f.KTSFillerPerson;
                b.Mode = BindingMode.OneWay;
                fThis.g54.PrintTemplate = template;
                fThis.g54.ComponentName = "g54";
                fThis.g54.AddedText = PrintGTD.AddedText;
                fThis.g54.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

                // Runs after fThis is set and the header is bound, because DoLinkGoody writes to
                // controls through fThis.
                fThis.DoLinkGoody(fThis.GetFirstGoody());

                // From here on, each G1_1 change re-runs DoObespech and may offer to clear the
                // guarantee-related fields.
                f.PropertyChanged += fThis.data_PropertyChanged;

                fThis.DoObespech();
            }
        }

        /// <summary>
        /// Reacts only to G37_2 changes on the first goods item's G37. Example: G37_1 is already
        /// "40" and the user enters "21" into G37_2, so the StoimSyr dialog opens. If the values
        /// are entered in the other order, no dialog opens, because G37_1 changes are not watched.
        /// </summary>
        private void g37_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "G37_2")
            {
                if (DataSource.Goodys[0].G37.G37_2 == "21" && DataSource.Goodys[0].G37.G37_1 == "40")
                {
                    Broker.GTD.StoimSyrWindow dlg = new Broker.GTD.StoimSyrWindow(DataSource.Goodys[0].G31.StoimSyr);
                    // Needs LayerManager set, because its Owner parents the modal dialog.
                    dlg.Owner = LayerManager.Owner;
                    bool? res = dlg.ShowDialog();

                    // A cancelled or closed dialog returns false or null, and StoimSyr stays
                    // unchanged.
                    if (res.GetValueOrDefault() == true)
                    {
                        DataSource.Goodys[0].G31.StoimSyr = dlg.StoimSyr;
                    }
                }
            }
        }

        /// <summary>
        /// Only G1_1 changes matter here. Every such change first restyles fields 12 and 45, and
        /// then the value is compared with one specific code.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "G1_1")
            {
                DoObespech();
                if (DataSource.G1_1 == "1/0000/1")
                {
                    // Only a Yes answer clears anything. No leaves every field as it was.
                    if (MessageBox.Show("Выпуск товаров с обеспечением. В соответствии с порядком по КТС графы 12, 43 (правый подраздел), 44, 46, 47 не заполняются. Очистить?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Zeroes the field 12 total, then walks every entry of Goodys (not
                        // ListGoodys). For each one it resets the G43 place code to "0", empties
                        // CodeR, clears the G44 and G47 lists and zeroes the statistical cost.
                        DataSource.TotalCustomsAmount = 0;
                        for (int i = 0; i < DataSource.Goodys.Count; i++)
                        {
                            DataSource.Goodys[i].G43.CodePlase = "0";
                            DataSource.Goodys[i].G43.CodeR = "";
                            DataSource.Goodys[i].G44.List.Clear();
                            DataSource.Goodys[i].StatisticalCost = 0;
                            DataSource.Goodys[i].G47.List.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called from DataSourceChanged and on every G1_1 change. When IsObespech is false, g12_2
        /// and g45_2 get NumericEditDisable; when it is true they get GTDTextEdit. FindResource
        /// throws if either key is missing, and both keys are looked up even though only one is
        /// used.
        /// </summary>
        public void DoObespech()
        {
            var obespechStyle = (Style)fThis.FindResource("NumericEditDisable");
            var normaStyle = (Style)fThis.FindResource("GTDTextEdit");

            if (!DataSource.IsObespech)
            {
                g12_2.Style = obespechStyle;           // графа 12
                g45_2.Style = obespechStyle;    // графа 45
            }
            else
            {
                g12_2.Style = normaStyle;
                g45_2.Style = normaStyle;
            }

        }

        #endregion

        #region Проверка первой продукции, во избежание воздействия на прочие графы
        private void RefreshStateDopCode(KTSGoody2 goody)
        {
        }

        /// <summary>
        /// Binds the goods-level fields 31 to 47 to one goods item, currently always Goodys[0].
        /// Styles and enables the field 33, 34 and 37 editors according to whether the item is a
        /// list item or a total item. Subscribes the form to the item's property changes.
        /// </summary>
        private void DoLinkGoody(KTSGoody2 goody)
        {
            Binding b;
            // Goods-level highlighted boxes (g31, g44) use the GTD print entry template, not the
            // KTS template used for the header.
            RepoLibrary.PrintTemplate template = AppData.Report.GetTemplate(PrintTemplateTypes.PrintEntryGTD);

            b = new Binding("TypeCorrect");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.gTypeCorrect.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("StringValue");
            b.Source = goody.G31;
            b.Mode = BindingMode.TwoWay;
            fThis.g31.PrintTemplate = template;
            fThis.g31.ComponentName = "g31_1";
            fThis.g31.AddedText = PrintGTD.AddedText;
            fThis.g31.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

            b = new Binding("GoodyNum");
            b.Source = goody;
            b.Mode = BindingMode.OneWay;
            fThis.g32_1.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("g32_2");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g32_2.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("GoodsTNVEDCode");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g33_1.SetBinding(TextEdit.EditValueProperty, b);

            // Дополнительный код ТНВЭД
            b = new Binding("TnvedDopCode");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g33_3.SetBinding(TextEdit.EditValueProperty, b);

            // g33_2_2 and CB_g33_2_2 show two different properties of the same goods item. The
            // constructor decides which of them starts disabled.
            b = new Binding("g33_1_2");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g33_2_2.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("RestrictionSign");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.CB_g33_2_2.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("g33_1_3");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g33_2_3.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("g33_1_1");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g33_2.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("Code");
            b.Source = goody.OriginCountry;
            b.Mode = BindingMode.TwoWay;
            fThis.g34.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("GrossWeightQuantity");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g35.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);


            // Field 37_1 shows the document's regime code through goody.MainObject. That object
            // must be a KTS2 or the cast throws, and the binding is OneWay.
            b = new Binding("RegimeCode");
            b.Source = ((KTS2)goody.MainObject).Regime;
            b.Mode = BindingMode.OneWay;
            fThis.g37_1.SetBinding(TextEdit.EditValueProperty, b);

            // G37_2 is TwoWay. Changing it fires g37_PropertyChanged, which was attached in
            // DataSourceChanged.
            b = new Binding("G37_2");
            b.Source = goody.G37;
            b.Mode = BindingMode.TwoWay;
            fThis.g37_2.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("G37_3");
            b.Source = goody.G37;
            b.Mode = BindingMode.TwoWay;
            fThis.g37_3.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("NetWeightQuantity");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g38.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            b = new Binding("CountValue");
            b.Source = goody.G41;
            b.Mode = BindingMode.TwoWay;
            fThis.g41_1.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            b = new Binding("Code");
            b.Source = goody.G41.Name;
            b.Mode = BindingMode.OneWay;
            fThis.g41_2.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("InvoicedCost");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g42.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            // Выставление декорации у Графы 42
            goody_PropertyChanged(null, new PropertyChangedEventArgs(nameof(KTSGoody2.g42GratisDelivery)));


            // PropertyChanged as the trigger writes each keystroke into G43 at once, instead of
            // waiting for the editor to commit.
            b = new Binding("CodePlase");
            b.Source = goody.G43;
            b.Mode = BindingMode.TwoWay;
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            fThis.g43_1.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("CodeR");
            b.Source = goody.G43;
            b.Mode = BindingMode.TwoWay;
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            fThis.g43_2.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("StringValue");
            b.Source = goody.G44;
            b.Mode = BindingMode.TwoWay;
            fThis.g44.PrintTemplate = template;
            fThis.g44.ComponentName = "g44_1";
            fThis.g44.AddedText = PrintGTD.AddedText;
            fThis.g44.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

            b = new Binding("CustomsCost");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g45_1.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            b = new Binding("PreviousCustomsCost");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g45_2.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            b = new Binding("StatisticalCost");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g46.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            // Like GridB, the field 47 grid takes the list instance directly, with the total shown
            // by a OneWay binding below.
            fThis.GridG47.ItemsSource = goody.G47.List;

            b = new Binding("TotalAmount");
            b.Source = goody.G47;
            b.Mode = BindingMode.OneWay;
            fThis.eG47Total.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            // Remove-then-add keeps exactly one subscription if DoLinkGoody runs again for the
            // same item. goody_PropertyChanged was already called directly above to set the field
            // 42 decoration.
            goody.PropertyChanged -= goody_PropertyChanged;
            goody.PropertyChanged += goody_PropertyChanged;
            fThis.RefreshStateDopCode(goody);
            
            // List items and total items get the disabled style on the TNVED code, additional
            // code, restriction sign, field 33_2_3, country and field 37 regime and procedure
            // editors, and the combo is also disabled. All other items get the normal style and an
            // enabled combo. g33_2_2 and g37_3 are not touched in either branch.
            if (goody.IsListGoodys || goody.IsTotalGoody)
            {
                object res = fThis.FindResource("GTDTextEditDisable");

                if ((res != null) && (res is Style))
                {
                    fThis.g33_1.Style = (Style)res;
                    fThis.g33_2.Style = (Style)res;
                    fThis.g33_3.Style = (Style)res;
                    fThis.CB_g33_2_2.Style = (Style)res;
                    fThis.CB_g33_2_2.IsEnabled = false;
                    fThis.g33_2_3.Style = (Style)res;
                    fThis.g34.Style = (Style)res;
                    fThis.g37_1.Style = (Style)res;
                    fThis.g37_2.Style = (Style)res;
                }
            }
            else
            {
                object res = fThis.FindResource("GTDTextEdit");

                if ((res != null) && (res is Style))
                {
                    fThis.g33_1.Style = (Style)res;
                    fThis.g33_2.Style = (Style)res;
                    fThis.g33_3.Style = (Style)res;
                    fThis.CB_g33_2_2.Style = (Style)res;
                    fThis.CB_g33_2_2.IsEnabled = true;
                    fThis.g33_2_3.Style = (Style)res;
                    fThis.g34.Style = (Style)res;
                    fThis.g37_1.Style = (Style)res;
                    fThis.g37_2.Style = (Style)res;
                }
            }
        }

        #endregion


        /// <summary>
        /// Set only during the programmatic move from g33_1 to g33_3 in ClassKeyUp. While it is
        /// true, g33_3_LostFocus returns before doing its additional-code check.
        /// </summary>
        bool lockFocusG33_3 = false;

        #region Обработка событий
        /// <summary>
        /// Invoked by the goods item's PropertyChanged and directly by DoLinkGoody with a null
        /// sender. Neither case reads sender.
        /// </summary>
        private void goody_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(KTSGoody2.GoodsTNVEDCode):
                    // BeginInvoke defers the focus move until the current dispatcher work, such as
                    // the binding update that raised this event, has finished.
                    this.Dispatcher.BeginInvoke(new SetFocusDelegate(g33_3.Focus));
                    break;

                case nameof(KTSGoody2.g42GratisDelivery):
                    // Reads the flag from Goodys[0], not from the sender. A true flag strikes
                    // through the field 42 text, and false removes the decoration.
                    g42.TextDecorations = DataSource.Goodys[0].g42GratisDelivery ? TextDecorations.Strikethrough : null;
                    break;
            }
        }

        /// <summary>
        /// Every goods-level action on this form works on this single item, and an empty Goodys
        /// list throws here.
        /// </summary>
        private KTSGoody2 GetFirstGoody()
        {
            return DataSource.Goodys[0];
        }

        #region 1 графа
        /// <summary>
        /// Copies G1_1 into a TypeKTSCorrection record so the dictionary edits a copy. The document
        /// is updated only when Exec returns true.
        /// </summary>
        private void linkG1_Click(object sender, RoutedEventArgs e)
        {
            TypeKTSCorrection type = new TypeKTSCorrection(null);
            type.Value = DataSource.G1_1;
            if (AppData.Dictionarys.GetDictionary(DictNames.TypeKTSCorrection).Exec(type))
            {
                DataSource.G1_1 = type.Value;
            }
         
        }
        #endregion

        #region 2 графа

        /// <summary>
        /// The focus handlers ignore sender and e and decide from Keyboard.FocusedElement, so link
        /// clicks and OpenGraf call them with nulls. The same pattern applies to fields 8, 14, 31,
        /// 43, 44, 47, B and 54.
        /// </summary>
        private void linkG2_Click(object sender, RoutedEventArgs e)
        {
            canvasG2_GotKeyboardFocus(null, null);
        }
        #endregion

        #region 8 графа
        private void linkG8_Click(object sender, RoutedEventArgs e)
        {
            canvasG8_GotKeyboardFocus(null, null);
        }
        #endregion

        #region 14 графа
        private void linkG14_Click(object sender, RoutedEventArgs e)
        {
            canvasG14_GotKeyboardFocus(null, null);
        }
        #endregion

        #region 20 графа
        /// <summary>
        /// The delivery-terms dictionary is picked by document date and edits DeliveryTerms in
        /// place. The bound g20 editors show the result, and on success focus moves to g20_3.
        /// </summary>
        private void linkG20_Click(object sender, RoutedEventArgs e)
        {
            DateTime DocDate = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(DictNames.Term_20graf, DocDate).Exec(DataSource.DeliveryTerms))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g20_3);
            }
        }
        #endregion

        #region 7 графа
        /// <summary>
        /// Works on a copy (sprMovementTypeRec) seeded with G7, and writes the code back only on
        /// success.
        /// </summary>
        private void linkG7_Click(object sender, RoutedEventArgs e)
        {
            var record = new sprMovementTypeRec();
            record.Code = DataSource.G7;

            DateTime DocDate = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(DictNames.Type_of_transfer, DocDate).Exec(record))
            {
                DataSource.G7 = record.Code;
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g7);
            }
        }
        #endregion
        #region 22 графа
        private void linkG22_Click(object sender, RoutedEventArgs e)
        {
            DateTime DocDate = GTDService.GetDocumentDate(DataSource);
            // The currency dictionary edits G22.Currency in place, and on success focus moves to
            // the amount editor g22_2.
            if (AppData.Dictionarys.GetDictionary(DictNames.Currency_edkvotes, DocDate).Exec(DataSource.G22.Currency))
            {
                g22_2.Focus();
            }
        }
        #endregion
        #region 24 графа
        /// <summary>
        /// The Exec result is ignored, so focus returns to g24_1 whether the dictionary was
        /// confirmed or not.
        /// </summary>
        private void linkG24_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(DictNames.Kind_restict_transact_crit).Exec(DataSource.DealFeature);
            g24_1.Focus();
        }
        /// <summary>
        /// Uses a different dictionary from linkG24_Click, chosen by document date, on the same
        /// DealFeature object. It passes the record the dictionary finds for the current
        /// DealFeature as the second argument.
        /// </summary>
        private void OpenG24_2(object sender, RoutedEventArgs e)
        {
            BaseDictionary dict;
            dict = AppData.Dictionarys.GetDictionary(DictNames.Kind_transfer_benefic, GTDService.GetDocumentDate(DataSource));
            dict.Exec(DataSource.DealFeature, dict.GetDictionaryRecord(DataSource.DealFeature));
            g24_2.Focus();
        }
        #endregion

        #region 31 графа
        private void linkG31_Click(object sender, RoutedEventArgs e)
        {
            canvasG31_GotKeyboardFocus(null, null);
        }
        #endregion

        #region 33 графа
        /// <summary>
        /// async void, so callers such as OpenGraf resume at the first await while the TNVED window
        /// is still open. Only list items are excluded here; total items can still pick a code.
        /// </summary>
        private async void linkG33_Click(object sender, RoutedEventArgs e)
        {

            KTSGoody2 goody = GetFirstGoody();

            if (goody.IsListGoodys)
            {
                return;
            }

            DateTime DocDate = GTDService.GetDocumentDate(DataSource);
            BaseDictionary dict = AppData.Dictionarys.GetDictionary(DictNames.TNVED, DocDate);

            // The window returned by NewWindow is used as dlgTnvedTree. It is given MinLength 10
            // and, as the code to select, the text currently in g33_1.
            BaseDictWindow dlg = dict.NewWindow();

            (dlg as Broker.SprDlg.dlgTnvedTree).MinLength = 10;
            (dlg as Broker.SprDlg.dlgTnvedTree).CodeToSelect = this.g33_1.Text;

            // Code after the await runs on the UI thread once the window closes. Only a true
            // result moves focus to g33_2.
            bool res = await dict.ExecWindowed(goody, dlg, false);

            if (res == true)
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g33_2);
            }
        }
        #endregion

        #region 34 графа
        /// <summary>
        /// Total items and list items cannot change the origin country. The country dictionary
        /// edits OriginCountry in place, and on success focus moves to the field 35 weight.
        /// </summary>
        private void linkG34_Click(object sender, RoutedEventArgs e)
        {
            KTSGoody2 goody = GetFirstGoody();
            if (goody.IsTotalGoody || goody.IsListGoodys)
            {
                return;
            }

            DateTime DocDate = GTDService.GetDocumentDate(DataSource);
            BaseDictionary dct;

            dct = AppData.Dictionarys.GetDictionary(DictNames.Country_region, DocDate);

            if (dct.Exec(goody.OriginCountry))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g35);
            }
        }
        #endregion

        #region 37 графа
        /// <summary>
        /// Edits the first goods item's G37 in place. If G37_2 changes to "21" while G37_1 is "40",
        /// g37_PropertyChanged then opens the StoimSyr dialog.
        /// </summary>
        private void linkG37_Click(object sender, RoutedEventArgs e)
        {
            DateTime DocDate = GTDService.GetDocumentDate(DataSource);
            BaseDictionary dct = AppData.Dictionarys.GetDictionary(DictNames.Fu_decl, DocDate);

            if (dct.Exec(GetFirstGoody().G37))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g38);
            }
        }
        #endregion

        #region 44 графа
        private void linkG44_Click(object sender, RoutedEventArgs e)
        {
            canvasG44_GotKeyboardFocus(null, null);
        }
        #endregion

        #region 43 графа
        private void linkG43_Click(object sender, RoutedEventArgs e)
        {
            canvasG43_GotKeyboardFocus(null, null);
        }
        #endregion

        #region 447 графа
        private void linkG447_Click(object sender, RoutedEventArgs e)
        {
            GridG47_GotKeyboardFocus(null, null);
        }
        #endregion

        #region В графа
        private void linkGB_Click(object sender, RoutedEventArgs e)
        {
            GridB_GotKeyboardFocus(null, null);
        }
        #endregion
        #region Canvas
        /// <summary>
        /// Для 2-ой графы
        /// </summary>
        private void canvasG2_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Like every layer-opening handler in this form, it does nothing while
            // fLayerManager.DoBack is true.
            if (fLayerManager.DoBack)
                return;

            if (Keyboard.FocusedElement == this.linkG2)
            {
                Open2();
            }
            else if (Keyboard.FocusedElement is FrameworkElement)
            {
                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;

                // A focus arriving at g2_1 opens the editor unless an eG2_ex layer is already the
                // active layer. This stops the layer from being stacked on repeated focus.
                if ((fe == g2_1) && (fLayerManager.ActiveLayer.GetType() != typeof(eG2_ex)))
                {
                    Open2();
                }
            }
        }

        /// <summary>
        /// The editor's DataSource is bound OneWay to the KTSCUConsignor path, so it follows
        /// whatever consignor object DataSource holds. The layer is placed 10 px right and down
        /// from the border's canvas position; for example, borderG2 at (120, 300) gives (130, 310).
        /// </summary>
        private void Open2()
        {
            eG2_ex dlg = new eG2_ex();
            Binding b = new Binding("KTSCUConsignor");
            b.Source = DataSource;
            b.Mode = BindingMode.OneWay;
            dlg.SetBinding(eG2_ex.DataSourceProperty, b);

            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG2) + 10, (int)Canvas.GetTop(borderG2) + 10, dlg, g2_1);
            // Gives keyboard focus inside the new layer to its default element.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(dlg), dlg.DefaultElement);
        }
        /// <summary>
        /// Для 8-ой графы
        /// </summary>
        private void canvasG8_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack)
                return;

            if (Keyboard.FocusedElement == this.linkG8)
            {
                Open8();
            }
            else
            {
                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                // Both editor types that Open8 can create are checked, so neither the R2 editor
                // nor the older one is stacked twice.
                if (fe == g8_1 && fLayerManager.ActiveLayer.GetType() != typeof(eG8_ex) && fLayerManager.ActiveLayer.GetType() != typeof(GTD.R2.G8Components.eG8_ex_R2))
                {
                    Open8();
                }
            }
        }

        /// <summary>
        /// The document's DT.Resolution picks the editor: Resolution2 opens the R2 consignee
        /// editor, and any other value opens the older eG8_ex.
        /// </summary>
        private void Open8()
        {
            if (DataSource.DT.Resolution == GTDService.Resolution2)
            {
                OpenG8ResolutionTwo();
                return;
            }

            OpenG8ResolutionOne();
        }

        private void OpenG8ResolutionOne()
        {
            eG8_ex dlg = new eG8_ex();
            Binding b = new Binding("KTSCUConsignee");
            b.Source = DataSource;
            b.Mode = BindingMode.OneWay;
            dlg.SetBinding(eG8_ex.DataSourceProperty, b);

            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG8) + 10, (int)Canvas.GetTop(borderG8) + 10, dlg, g8_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(dlg), dlg.DefaultElement);
        }

        private void OpenG8ResolutionTwo()
        {
            GTD.R2.G8Components.eG8_ex_R2 dlg = new GTD.R2.G8Components.eG8_ex_R2();
            // nameof yields the same path string, KTSCUConsignee, as the literal used in
            // OpenG8ResolutionOne.
            Binding b = new Binding(nameof(KTS2.KTSCUConsignee));
            b.Source = DataSource;
            b.Mode = BindingMode.OneWay;
            dlg.SetBinding(GTD.R2.G8Components.eG8_ex_R2.DataSourceProperty, b);

            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG8) + 10, (int)Canvas.GetTop(borderG8) + 10, dlg, g8_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(dlg), dlg.DefaultElement);
        }


        /// <summary>
        /// Same resolution split as Open8, for the declarant in field 14.
        /// </summary>
        private void Open14()
        {
            if (DataSource.DT.Resolution == GTDService.Resolution2)
            {
                OpenG14ResolutionTwo();
                return;
            }

            OpenG14ResolutionOne();
        }

        private void OpenG14ResolutionOne()
        {
            eG14_ex dlg = new eG14_ex();
            Binding b = new Binding("KTSCUDeclarant");
            b.Source = DataSource;
            b.Mode = BindingMode.OneWay;
            dlg.SetBinding(eG14_ex.DataSourceProperty, b);

            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG14) + 10, (int)Canvas.GetTop(borderG14) + 10, dlg, g14_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(dlg), dlg.DefaultElement);
        }

        private void OpenG14ResolutionTwo()
        {
            GTD.R2.G14Components.eG14_ex_R2 dlg = new GTD.R2.G14Components.eG14_ex_R2();
            Binding b = new Binding(nameof(KTS2.KTSCUDeclarant));
            b.Source = DataSource;
            b.Mode = BindingMode.OneWay;
            dlg.SetBinding(GTD.R2.G14Components.eG14_ex_R2.DataSourceProperty, b);

            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG14) + 10, (int)Canvas.GetTop(borderG14) + 10, dlg, g14_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(dlg), dlg.DefaultElement);
        }
        private void canvasG14_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack)
                return;

            if (Keyboard.FocusedElement == this.linkG14)
            {
                Open14();
            }
            else
            {
                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                // Checks both editor types Open14 can create before opening another.
                if (fe == g14_1 && fLayerManager.ActiveLayer.GetType() != typeof(eG14_ex) && fLayerManager.ActiveLayer.GetType() != typeof(GTD.R2.G14Components.eG14_ex_R2))
                {
                    Open14();
                }
            }
        }

        /// <summary>
        /// Same resolution split, for the first goods item's field 44 documents.
        /// </summary>
        private void Open44()
        {
            if(DataSource.DT.Resolution == GTDService.Resolution2)
            {
                OpenG44ResolutionTwo();
                return;
            }

            OpenG44ResolutionOne();
        }

        private void OpenG44ResolutionOne()
        {
            // Both field 44 editors bind to G44 of Goodys[0] and start with focus on
            // ePresentedDocumentModeCode.
            eG44_ dlg = new eG44_();
            Binding b = new Binding("G44");
            b.Source = GetFirstGoody();
            b.Mode = BindingMode.OneWay;
            dlg.SetBinding(eG44_.DataSourceProperty, b);

            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG44) + 10, (int)Canvas.GetTop(borderG44) + 10, dlg, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(dlg), dlg.ePresentedDocumentModeCode);
        }

        private void OpenG44ResolutionTwo()
        {
            GTD.R2.G44Components.eG44_R2 dlg = new GTD.R2.G44Components.eG44_R2();
            Binding b = new Binding("G44");
            b.Source = GetFirstGoody();
            b.Mode = BindingMode.OneWay;
            dlg.SetBinding(GTD.R2.G44Components.eG44_R2.DataSourceProperty, b);

            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG44) + 10, (int)Canvas.GetTop(borderG44) + 10, dlg, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(dlg), dlg.ePresentedDocumentModeCode);
        }
        private void canvasG44_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack)
                return;

            if (Keyboard.FocusedElement == this.linkG44)
            {
                Open44();
            }
            else
            {
                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                // Both types that Open44 creates, eG44_ and eG44_R2, are checked here. An active
                // field-44 layer therefore blocks this condition.
                if (fe == g44 && fLayerManager.ActiveLayer.GetType() != typeof(eG44_) && fLayerManager.ActiveLayer.GetType() != typeof(GTD.R2.G44Components.eG44_R2))
                {
                    Open44();
                }
            }
        }

        private void canvasGB_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Same resolution split for field 54. Both editors receive DataSource and G5X.G54 in their
        /// constructor instead of a binding.
        /// </summary>
        private void Open54()
        {
            if (DataSource.DT.Resolution == GTDService.Resolution2)
            {
                OpenG54ResolutionTwo();
                return;
            }

            OpenG54ResolutionOne();
        }

        private void OpenG54ResolutionOne()
        {
            eG54 dlg = new eG54(DataSource, G5X.G54);
            // The layer opens 100 px to the left of borderG54 and 10 px below it. No focus is set
            // inside it, unlike the other editors.
            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG54) - 100, (int)Canvas.GetTop(borderG54) + 10, dlg, g54);
        }

        private void OpenG54ResolutionTwo()
        {
            GTD.R2.G54Components.eG54_R2 dlg = new GTD.R2.G54Components.eG54_R2(DataSource, G5X.G54);
            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG54) - 100, (int)Canvas.GetTop(borderG54) + 10, dlg, g54);
        }

        private void canvasG54_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack)
                return;

            if (Keyboard.FocusedElement == this.linkG54)
            {
                Open54();
            }
            else
            {
                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                if (fe == g54 && fLayerManager.ActiveLayer.GetType() != typeof(eG54) && fLayerManager.ActiveLayer.GetType() != typeof(GTD.R2.G54Components.eG54_R2))
                {
                    Open54();
                }
            }
        }

        /// <summary>
        /// Carries its own DoBack and active-layer guards, so calling it directly from
        /// linkG31_Click's path cannot stack two eG31 layers.
        /// </summary>
        private void Open31()
        {
            if (fLayerManager.DoBack == true)
            {
                return;
            }
            if (fLayerManager.ActiveLayer.GetType() != typeof(eG31))
            {
                eG31 dlg1 = new eG31();
                Binding b = new Binding("G31");
                b.Source = GetFirstGoody();
                b.Mode = BindingMode.OneWay;
                dlg1.SetBinding(eG31.DataSourceProperty, b);

                fLayerManager.AddLayer((int)Canvas.GetLeft(borderG31) + 10, (int)Canvas.GetTop(borderG31) + 10, dlg1, g31);
                // Focus starts on the goods description editor of the new layer.
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(dlg1), dlg1.eGoodsGroupDescription);
            }

        }
        private void canvasG31_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack)
                return;
            if (Keyboard.FocusedElement == this.linkG31)
            {
                Open31();
            }
            else
            {
                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                if ((fe == g31) && fLayerManager.ActiveLayer.GetType() != typeof(eG31))
                {
                    Open31();
                }
            }
        }



        #region G447

        private void canvasG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        #endregion
        #endregion

        private void linkG54_Click(object sender, RoutedEventArgs e)
        {
            canvasG54_GotKeyboardFocus(null, null);
        }

        #region 23 графа
        /// <summary>
        /// A document without TableCosts cannot open the costs table, so the user is told to
        /// recreate it. Otherwise the totals dialog opens with the resolution-dependent window.
        /// </summary>
        private void linkG23_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource != null)
            {
                if (DataSource.TableCosts == null)
                {
                    MessageBox.Show("У вас старая КТС (без таблицы расходов).\nЧтобы таблица расходов была доступна, пересоздайте КТС", "Внимание");
                    return;
                }
                string s = "Общая таблица расходов (КТС)";
                OpenTotalTableCostsDialog(s);
            }
        }

        private void OpenTotalTableCostsDialog(string title)
        {
            if (DataSource.DT.Resolution == GTDService.Resolution2)
            {
                OpenTotalTableCostsResolutionTwo(title);
                return;
            }

            OpenTotalTableCostsResolutionOne(title);
        }

        private void OpenTotalTableCostsResolutionOne(string title)
        {
            // Modal, owned by LayerManager.Owner, and given the document's TableCosts.
            // linkG12_Click opens the same window type with false as the argument.
            TotalTableCostsWindow t1 = new TotalTableCostsWindow(true);
            t1.Owner = LayerManager.Owner;
            t1.Title = title;
            t1.DataSource = DataSource.TableCosts;
            t1.ShowDialog();
        }

        private void OpenTotalTableCostsResolutionTwo(string title)
        {
            // The R2 window gets true and null as constructor arguments, and DataSource is
            // assigned afterwards.
            Broker.R2.TotalTableCostsWindow_R2 t2 = new Broker.R2.TotalTableCostsWindow_R2(true, null);
            t2.Owner = LayerManager.Owner;
            t2.Title = title;
            t2.DataSource = DataSource.TableCosts;
            t2.ShowDialog();
        }
        #endregion


        #region 43 графа
        /// <summary>
        /// Has no guards of its own and relies on canvasG43_GotKeyboardFocus for the DoBack and
        /// active-layer checks. The x offset nets to -90 px; for example, borderG43 at Left 400
        /// places the layer at 310.
        /// </summary>
        private void Open43()
        {
            eG43 dlg1 = new eG43();
            Binding b = new Binding("G43");
            b.Source = GetFirstGoody();
            b.Mode = BindingMode.OneWay;
            dlg1.SetBinding(eG43.DataSourceProperty, b);

            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG43) + 10 - 100, (int)Canvas.GetTop(borderG43) + 10, dlg1, g43_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(dlg1), dlg1.eCodeM);
        }

        private void canvasG43_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack)
                return;

            if (Keyboard.FocusedElement == this.linkG43)
            {
                Open43();
            }
            else
            {
                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                if (fe == g43_1 && fLayerManager.ActiveLayer.GetType() != typeof(eG43))
                {
                    Open43();
                }
            }
        }

        #endregion

        /// <summary>
        /// Opens the goods selection window modally over the document's Goodys list, with no owner
        /// assigned.
        /// </summary>
        private void bCorrect_Click(object sender, RoutedEventArgs e)
        {
            KTSSelectGoodysWindow wnd = new KTSSelectGoodysWindow();

            wnd.DataSource = DataSource.Goodys;

            wnd.ShowDialog();
        }

        /// <summary>
        /// Unlike the canvas handlers, it does not check which element got focus. Any focus
        /// entering the field 47 grid opens the eG47 layer for the first goods item, unless one is
        /// already active or DoBack is set.
        /// </summary>
        private void GridG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack)
                return;
            if (fLayerManager.ActiveLayer.GetType() != typeof(eG47))
            {
                eG47 dlg1 = new eG47();
                Binding b = new Binding("G47");
                b.Source = GetFirstGoody();
                b.Mode = BindingMode.OneWay;
                dlg1.SetBinding(eG47.DataSourceProperty, b);

                fLayerManager.AddLayer((int)Canvas.GetLeft(borderG47) + 10, (int)Canvas.GetTop(borderG47) + 10, dlg1, GridG47);
            }
        }

        /// <summary>
        /// Same pattern for the field B grid, bound OneWay to the document's GB.
        /// </summary>
        private void GridB_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack)
                return;
            if (fLayerManager.ActiveLayer.GetType() != typeof(eGB))
            {
                eGB dlg1 = new eGB();
                dlg1.Title.Text = "В Пересчет платежей";
                Binding b = new Binding("GB");
                b.Source = DataSource;
                b.Mode = BindingMode.OneWay;
                dlg1.SetBinding(eGB.DataSourceProperty, b);

                fLayerManager.AddLayer((int)Canvas.GetLeft(borderGB) + 10, (int)Canvas.GetTop(borderGB) + 10, dlg1, GridB);
            }
        }

        /// <summary>
        /// Builds a flat list for the costs table. Each goods item is numbered by its 1-based
        /// position, and each total item is followed by the ListGoodys entries whose TotalGoodyID
        /// equals its ID, numbered "position.n". Example: Goodys [A, T, C] with two list items
        /// under T gives "1", "2", "2.1", "2.2", "3". List items not linked to any total item are
        /// left out.
        /// </summary>
        private void bCorrectAllGoodys_Click(object sender, RoutedEventArgs e)
        {
            BindingList<KTSGoody2> list = new BindingList<KTSGoody2>();

            for (int i = 0; i < DataSource.Goodys.Count; i++)
            {
                // GoodyNumForTable is written into the goods objects themselves, so the numbering
                // stays on them after the window closes.
                DataSource.Goodys[i].GoodyNumForTable = (i + 1).ToString();
                list.Add(DataSource.Goodys[i]);
                int n = 0;
                // Scans all of ListGoodys for each total item, so the cost grows with goods count
                // times list-goods count.
                if (DataSource.Goodys[i].IsTotalGoody)
                {
                    for (int j = 0; j < DataSource.ListGoodys.Count; j++)
                    {
                        if (DataSource.ListGoodys[j].TotalGoodyID.Equals(DataSource.Goodys[i].ID))
                        {
                            n++;
                            DataSource.ListGoodys[j].GoodyNumForTable = string.Format("{0}.{1}", (i + 1), n);
                            list.Add(DataSource.ListGoodys[j]);
                        }
                    }
                }
            }

            // The table window is built with the document's TableCosts, centered on the screen,
            // kept out of the taskbar and shown modally.
            KTSTableWindow wnd = new KTSTableWindow(DataSource.TableCosts);
            wnd.Owner = fLayerManager.Owner;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            wnd.ShowInTaskbar = false;
            wnd.DataSource = list;
            wnd.ShowDialog();
        }

        /// <summary>
        /// Handles key-up from the field editors. Enter moves focus onward, and F2 opens the lookup
        /// or editor for the field that sent the event.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // From the TNVED code, Enter jumps to the additional code. The lock stops
                // g33_3_LostFocus from running its check during this move, and this branch does
                // not mark the key handled.
                if (sender == g33_1)
                {
                    lockFocusG33_3 = true;
                    g33_3.Focus();
                    lockFocusG33_3 = false;
                }
                else if (sender == g33_3)
                {
                    // From the additional code, Enter skips ahead to the field 31 description.
                    g31.Focus();
                    e.Handled = true;
                }
                else
                {
                    // Any other editor passes focus to the next element in tab order, starting
                    // from the element that raised the event.
                    FocusNavigationDirection direction = FocusNavigationDirection.Next;
                    ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(direction));
                    e.Handled = true;
                }
            }
            else
                if (e.Key == Key.F2)
            {
                OpenGraf(sender);
            }
        }

        /// <summary>
        /// Maps the sender to the link handler of its field, so every sub-editor of a field opens
        /// the same action. For example, F2 in g20_4 opens the delivery-terms dictionary. Senders
        /// not listed do nothing.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == g7)
            {
                linkG7_Click(null, null);
            }
            else if ((sender == g20_2) || (sender == g20_3) || (sender == g20_4))
            {
                linkG20_Click(null, null);
            }
            else if ((sender == g22_1) || (sender == g22_2))
            {
                linkG22_Click(null, null);
            }
            else if (sender == g23)
            {
                linkG23_Click(null, null);
            }
            else if (sender == g33_1)
            {
                // linkG33_Click is async void, so this call returns as soon as the TNVED window
                // starts waiting.
                linkG33_Click(null, null);
            }
            else if (sender == g34)
            {
                linkG34_Click(null, null);
            }
            else if ((sender == g37_1) || (sender == g37_2) || (sender == g37_3))
            {
                linkG37_Click(null, null);
            }

            // G2
            else if ((sender == g2_1) || (sender == g2_2) || (sender == g2_3))
            {
                linkG2_Click(null, null);
            }
            // g8
            else if ((sender == g8_1) || (sender == g8_2) || (sender == g8_3))
            {
                linkG8_Click(null, null);
            }

            // G14
            else if ((sender == g14_1) || (sender == g14_2) || (sender == g14_3))
            {
                linkG14_Click(null, null);
            }
            // G24
            else if (sender == g24_1)
            {
                linkG24_Click(null, null);
            }
            else if (sender == g24_2)
            {
                // g24_2 uses OpenG24_2's separate dictionary instead of linkG24_Click.
                OpenG24_2(null, null);
            }
            // g31
            else if (sender == g31)
            {
                linkG31_Click(null, null);
            }
            // g44
            else if (sender == g44)
            {
                linkG44_Click(null, null);
            }
            // g43
            else if ((sender == g43_1) || (sender == g43_2))
            {
                linkG43_Click(null, null);
            }
            // g47
            else if ((sender == GridG47) || (sender == ViewG47))
            {
                linkG447_Click(null, null);
            }
            // gB
            else if ((sender == GridB) || (sender == ViewB))
            {
                linkGB_Click(null, null);
            }
            // g54
            else if (sender == g54)
            {
                linkG54_Click(null, null);
            }
            // gTypeCorrect
            else if(sender == gTypeCorrect)
            {
                linkTypeCorrect_Click(null, null);
            }
        }

        /// <summary>
        /// Same copy-then-write pattern as linkG1_Click, applied to the first goods item's
        /// TypeCorrect.
        /// </summary>
        private void linkTypeCorrect_Click(object sender, RoutedEventArgs e)
        {
            TypeKTSCorrection type = new TypeKTSCorrection(null);
            type.Value = GetFirstGoody().TypeCorrect;

            if (AppData.Dictionarys.GetDictionary(DictNames.TypeKTSCorrection).Exec(type))
            {
                GetFirstGoody().TypeCorrect = type.Value;
            }
        }

        /// <summary>
        /// On documents whose LoadedVersion is below 4, the first value change in gA2 copies each
        /// goods item's GoodsItemDeliveryTerms into GoodsItemDeliveryTerms2. It then raises
        /// LoadedVersion to 4 and shows a notice. Later changes skip this because the version is
        /// now 4. Only Goodys entries are copied, not ListGoodys.
        /// </summary>
        private void gA2_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (DataSource.LoadedVersion < 4)
            {
                foreach (var I in DataSource.Goodys)
                {
                    I.G31.GoodsItemDeliveryTerms2.Assign(I.G31.GoodsItemDeliveryTerms);
                }
                DataSource.LoadedVersion = 4;

                MessageBox.Show("Выполнен переход на версию форматов 5.0.1. Проверьте 31.1, 31.5 графы.", "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Rejects a text input when its first character is not a digit. Typed input arrives one
        /// character at a time, so non-digit keys are blocked.
        /// </summary>
        private void g33_3_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && !Char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        /// <summary>
        /// Looks up the code in g33_1 in the TNVED dictionary for the document date. When that code
        /// has a non-empty additional-code tree and the text in g33_3 matches none of its
        /// additional codes, the selection dialog opens.
        /// </summary>
        private void g33_3_LostFocus(object sender, RoutedEventArgs e)
        {
            if (lockFocusG33_3)
                return;
            DateTime DocDate = GTDService.GetDocumentDate(DataSource);
            sprTnved dct = (sprTnved)AppData.Dictionarys.GetDictionary(DictNames.TNVED, DocDate);
            sprTnvedTree record = dct.GetTnvedRecByCode(g33_1.Text, false);

            if (record != null && record.DopCodesTree != null && record.DopCodesTree.Count > 0 &&
                dct.GetTnvedDopCodeRec(g33_1.Text, g33_3.Text) == null)
            {
                linkDopCodes_Click(null, null);
            }
        }

        /// <summary>
        /// Total items and list items are skipped. A code that is not found, or that has a null
        /// additional-code tree, only shows a message.
        /// </summary>
        private void linkDopCodes_Click(object sender, RoutedEventArgs e)
        {
            var goody = GetFirstGoody();

            if (goody.IsTotalGoody || goody.IsListGoodys)
            {
                return;
            }

            DateTime DocDate = GTDService.GetDocumentDate(DataSource);
            sprTnved dct = (sprTnved)AppData.Dictionarys.GetDictionary(DictNames.TNVED, DocDate);
            sprTnvedTree record = dct.GetTnvedRecByCode(g33_1.Text, false);

            if (record != null)
            {
                // Here only a null tree is rejected, so an empty tree still opens the dialog,
                // whereas g33_3_LostFocus requires a count above zero.
                if (record.DopCodesTree != null)
                {
                    Broker.SprDlg.DlgTnvedDopCodes wnd = new Broker.SprDlg.DlgTnvedDopCodes(g33_1.Text, record.DopCodesTree);
                    wnd.Owner = LayerManager.Owner;
                    bool? res = wnd.ShowDialog();

                    // On OK, the selected row is assigned into the first goods item, and its bound
                    // field 33 editors update from it.
                    if (res.GetValueOrDefault() == true)
                    {
                        // При выборе значения идет обновление TnvedDopCode в декорации
                        GetFirstGoody().Assign(wnd.SelectedRow);
                    }
                }
                else
                {
                    MessageBox.Show("Для выбранного кода ТНВЭД не найдены дополнительные коды!", "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                MessageBox.Show("Выберите код ТНВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Public entry that gives outside callers the same costs table as the button.
        /// </summary>
        public void OpenKTSTable()
        {
            bCorrectAllGoodys_Click(null, null);
        }

        private void Classificator_Click(object sender, RoutedEventArgs e)
        {
            OpenClassificator();
        }

        /// <summary>
        /// The resolution is read from DataSource.MainObject cast to BrokerDataClasses.GTD, not
        /// from DataSource.DT as in the other resolution splits. The cast throws if MainObject is
        /// of another type.
        /// </summary>
        public void OpenClassificator()
        {
            bool Resolution2 = ((BrokerDataClasses.GTD)DataSource.MainObject).Resolution == GTDService.Resolution2;

            if (Resolution2)
            {
                OpenClassificatorResolutionTwo();
                return;
            }

            OpenClassificatorResolutionOne();
        }

        void OpenClassificatorResolutionOne()
        {
            // Opens the selector over the first goods item's RestrictionSign with no owner set,
            // and the dialog result is not read.
            var dlg = new Broker.CommonControls.RestrictionSignSelector(DataSource.Goodys[0].RestrictionSign, false);
            dlg.ShowDialog();
        }

        void OpenClassificatorResolutionTwo()
        {
            var dlg = new GTD.R2.G33Components.RestrictionSignSelectorR2(DataSource.Goodys[0].RestrictionSign, true);
            dlg.ShowDialog();
        }

        #region 12 графа
        /// <summary>
        /// Same TableCosts check as linkG23_Click, but it always opens the older window type with
        /// false, without a resolution split.
        /// </summary>
        private void linkG12_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource != null)
            {
                if (DataSource.TableCosts == null)
                {
                    MessageBox.Show("У вас старая КТС (без таблицы расходов).\nЧтобы таблица расходов была доступна, пересоздайте КТС", "Внимание");
                    return;
                }
                TotalTableCostsWindow t1 = new TotalTableCostsWindow(false);
                t1.Owner = LayerManager.Owner;
                t1.Title = "Общая таблица расходов (КТС)";
                t1.DataSource = DataSource.TableCosts;
                t1.ShowDialog();
            }
        }
        #endregion

        /// <summary>
        /// Delete or Backspace sets the combo's EditValue to null, and the TwoWay binding to g32_2
        /// pushes that null into the goods item. The key is not marked handled, so the editor still
        /// receives it.
        /// </summary>
        private void G32_2_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                ((BaseEdit)(sender as ComboBoxEdit)).EditValue = null;
            }
        }
        #endregion
    }
}
