/*
 * Edits the header of a declaration document (the GTD object) on a fixed form. The DataSource
 * setter binds dozens of editors to the document, to its sub-objects and to its first goods item,
 * and subscribes this control to document, cost-table and goods events; it detaches those handlers
 * again before the next document is attached. Fields that need more than a text box are edited in
 * pop-up layers that the Open* methods place, through the shared LayerManager, next to the field's
 * canvas. Canvas focus handlers, link clicks, F2 and double-click all lead into these openers or
 * into dictionary pickers, while cost-mode changes switch which of the g12 and g22_2 editors are
 * writable and DoFormatChanges moves a loaded document between data format versions 4 and 5.
 * LayerManager has to be assigned before DataSource, because the setter passes it to the nested
 * goods editor, and DataSource must be assigned before any opener or link handler runs, since they
 * dereference it.
 */
using CommonLib;

namespace Broker
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using BrokerDataClasses;
    using RepoLibrary;
    using System.Printing;
    using Broker.CommonControls;

    public partial class GTDMain : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Host for every pop-up layer this control opens. The Open* methods add layers to it, and
        /// the focus handlers read its DoBack flag and its ActiveLayer type to decide whether to
        /// open a layer at all. Nothing in this control creates it. It is copied to eGoods1 only
        /// inside the DataSource setter, so it has to be assigned before a document is attached.
        /// </summary>
        protected LayerManager fLayerManager;
        public LayerManager LayerManager
        {
            get { return this.fLayerManager; }
            set { this.fLayerManager = value; }
        }

        /// <summary>
        /// Lets callers find the layer of a given element type without touching the manager
        /// directly. The UIElement constraint makes T a reference type, and that is what allows the
        /// null result below.
        /// </summary>
        public T GetActiveLayerOfType<T>()
            where T : System.Windows.UIElement
        {
            if (this.LayerManager == null)
            {
                // With no layer manager assigned there is nothing to search, so null is returned
                // instead of throwing.
                return null;
            }

            // Otherwise the lookup is done entirely by the layer manager; this control adds no
            // filtering of its own.
            return LayerManager.GetActiveLayerOfType<T>();
        }
        /// <summary>
        /// Свойство Условия продаж.
        /// </summary>
        public GTD.eUslPrice Uslov { get; private set; }

        /// <summary>
        /// The goods item that was at index 0 when DataSource was last assigned. ReLink detaches
        /// the price and preference handlers from this exact instance, so they are removed from the
        /// object they were attached to even if the document's goods list has changed since then.
        /// </summary>
        BrokerDataClasses.GTDGoody fFirstGoody;

        /// <summary>
        /// The document being edited, shared by every handler in this control. Most handlers read
        /// it without a null check and assume a document is attached; linkG12_Click,
        /// linkG22_2_Click and Hyperlink_Click_4 return early instead.
        /// </summary>
        private BrokerDataClasses.GTD fDataSource;

        /// <summary>
        /// Latch for the declaration-number metric in gA1_or_gA3_EditValueChanged. Once set it is
        /// never cleared, so the metric is counted at most once per control instance, even when
        /// another document is attached later.
        /// </summary>
        private bool _numberOfTheGoodsDeclarationMetricSent;
        

        /// <summary>
        /// Fills the three country combo boxes before any document is attached, so the date used
        /// for the dictionary lookup is derived from a DataSource that has not been assigned yet.
        /// The DataSource setter repeats the same lookup with the real document date and replaces
        /// these lists.
        /// </summary>
        public GTDMain()
        {
            InitializeComponent();
            
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            // Dictionary 1 is read for that date, every record is cast to sprCountryRec (LINQ Cast
            // throws InvalidCastException if any record has another type) and the records are
            // sorted by Name. One list instance is shared by g15, g16 and g17, so the three combos
            // show identical entries.
            List<BrokerDataClasses.Spr.sprCountryRec> countries = BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dt).List.Cast<BrokerDataClasses.Spr.sprCountryRec>().OrderBy(s => s.Name).ToList();
            g17.ItemsSource = countries;
            g16.ItemsSource = countries;
            g15.ItemsSource = countries;
            // DateTime.MinValue is declared as the date editor's null value, so a gA date still at
            // the default DateTime shows as an empty editor rather than as a real-looking date.
            gA2.NullValue = DateTime.MinValue;
        }


        /// <summary>
        /// Detaches, from the document still held in fDataSource, the handlers that the setter
        /// attaches, taking the delegates from c (the setter passes this). It must run before
        /// fDataSource is overwritten; otherwise the previous document keeps references to this
        /// control and keeps calling into it while a different document is shown.
        /// </summary>
        void UnregHndlr(GTDMain c)
        {
            fDataSource.PropertyChanged -= fDataSource_PropertyChanged;
            fDataSource.DateCalculateChanging -= c.data_DateCalculateChanging;

            fDataSource.PropertyChanged -= c.data_PropertyChanged;

            // The price and preference handlers live on the first goods item, so a null or empty
            // goods list is skipped here instead of failing on the index.
            if (fDataSource.Goodys != null && fDataSource.Goodys.Any())
            {
                fDataSource.Goodys[0].PriceInformation.HasDataChanged -= c.PriceInformation_HasDataChanged;
                fDataSource.Goodys[0].PrefInfo.ListChanged -= c.PrefInfo_ListChanged;
            }

            // The cost-table handler is removed only when a cost table exists, the same condition
            // under which the setter attaches it.
            if (fDataSource.TableCosts != null)
            {
                fDataSource.TableCosts.PropertyChanged -= c.TableCosts_PropertyChanged;
            }
        }

        /// <summary>
        /// Detaches the same handlers as UnregHndlr, but from fFirstGoody instead of the current
        /// Goodys[0], then reassigns DataSource to itself so the setter rebinds every control,
        /// reloads the date-dependent country lists and attaches the handlers again. DataSource
        /// must have been assigned at least once, because fDataSource and fFirstGoody are used
        /// without null checks. Removing a C# event handler that is not attached does nothing, so
        /// the setter's own call to UnregHndlr after these removals is harmless.
        /// </summary>
        public void ReLink()
        {
            fDataSource.PropertyChanged -= fDataSource_PropertyChanged;
            fDataSource.DateCalculateChanging -= data_DateCalculateChanging;

            this.fFirstGoody.PriceInformation.HasDataChanged -= this.PriceInformation_HasDataChanged;

            if (this.DataSource.TableCosts != null)
            {
                this.DataSource.TableCosts.PropertyChanged -= this.TableCosts_PropertyChanged;
            }

            fDataSource.PropertyChanged -= this.data_PropertyChanged;
            this.fFirstGoody.PrefInfo.ListChanged -= this.PrefInfo_ListChanged;

            // Self-assignment runs the whole setter again on the same document.
            this.DataSource = this.DataSource;
        }

        /// <summary>
        /// Attaching a document rebuilds every binding on the form. Order matters: handlers of the
        /// previous document are removed first, then fields and subscriptions are set up, then the
        /// editability for the current cost mode is applied, and the Resolution scope binding is
        /// set last. The setter needs a non-null value with at least one goods item, since
        /// value.Goodys[0] is read without a check.
        /// </summary>
        public BrokerDataClasses.GTD DataSource
        {
            get { return fDataSource; }
            set
            {
                GTDMain c = this;
                // On the first assignment there is no previous document, so nothing needs
                // detaching.
                if (fDataSource != null)
                {
                    UnregHndlr(c);
                }
                
                // From here on fDataSource and the local data refer to the same new document; the
                // code below uses data, value and fDataSource interchangeably.
                fDataSource = value;

                var data = fDataSource;

                // Removing before adding keeps exactly one subscription when the same document is
                // assigned again, as ReLink does; removing a handler that is not attached does
                // nothing.
                data.PropertyChanged -= fDataSource_PropertyChanged;
                data.DateCalculateChanging -= c.data_DateCalculateChanging;

                data.PropertyChanged += fDataSource_PropertyChanged;
                data.DateCalculateChanging += c.data_DateCalculateChanging;

                // Template 1 is fetched once per assignment and handed to every HLTextBox below
                // through its PrintTemplate property.
                RepoLibrary.PrintTemplate printGTD = BrokerDataClasses.AppData.Report.GetTemplate(1);

                // The country lists are rebuilt from the new document's date and replace the lists
                // made in the constructor, so the combos follow the dictionary as of this
                // document.
                DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(value);
                List<BrokerDataClasses.Spr.sprCountryRec> countries = BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dt).List.Cast<BrokerDataClasses.Spr.sprCountryRec>().OrderBy(s => s.Name).ToList();
                g17.ItemsSource = countries;
                g16.ItemsSource = countries;
                g15.ItemsSource = countries;

                // Kept so that ReLink can later detach from this same goods item.
                this.fFirstGoody = data.Goodys[0];

                Binding bindingPriceInformation = new Binding("PriceInformation");
                bindingPriceInformation.Source = data.Goodys[0];
                bindingPriceInformation.Mode = BindingMode.OneWay;

                // The first goods item's price information is refreshed from its g34 code and g33
                // before the handler is subscribed, and the handler is then invoked once directly
                // with null sender and arguments.
                data.Goodys[0].PriceInformation.Select(data.Goodys[0].g34.Code, data.Goodys[0].g33);
                data.Goodys[0].PriceInformation.HasDataChanged -= PriceInformation_HasDataChanged;
                data.Goodys[0].PriceInformation.HasDataChanged += PriceInformation_HasDataChanged;
                PriceInformation_HasDataChanged(null, null);

                // UslPriceLst_ListChanged is called here, once and with null arguments, only when
                // the application property DT_G28_uslCost is set.
                if (BrokerDataClasses.AppData.Properties.DTProperty.DT_G28_uslCost)
                {
                    this.UslPriceLst_ListChanged(null, null);
                }

                // One-way bindings like this one only display document values; nothing typed into
                // the target is written back to the document.
                Binding binding = new Binding("NumID");
                binding.Source = data;
                binding.Mode = BindingMode.OneWay;
                this.txtNumID.SetBinding(TextBlock.TextProperty, binding);

                // The protected-label code and its visibility come from the application-wide
                // ProtectedLabelProperty object, not from the document, so they stay the same
                // whichever document is attached.
                Binding bd = new Binding("ProtectedLabelCode");
                bd.Source = BrokerDataClasses.AppData.Properties.ProtectedLabelProperty;
                bd.Mode = BindingMode.OneWay;
                this.txtNumCode.SetBinding(TextBlock.TextProperty, bd);

                Binding bvis = new Binding("Visibility_of_code");
                bvis.Source = BrokerDataClasses.AppData.Properties.ProtectedLabelProperty;
                bvis.Mode = BindingMode.OneWay;
                this.sp_protdlabelcode.SetBinding(VisibilityProperty, bvis);

                // The gA fields are bound two-way, so edits in gA1, gA2 and gA3 go straight into
                // the data.gA object.
                binding = new Binding("TO");
                binding.Source = data.gA;
                binding.Mode = BindingMode.TwoWay;
                this.gA1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("Date");
                binding.Source = data.gA;
                binding.Mode = BindingMode.TwoWay;
                this.gA2.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, binding);

                binding = new Binding("Num");
                binding.Source = data.gA;
                binding.Mode = BindingMode.TwoWay;
                this.gA3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                // The VTO check box is set directly rather than bound; data_PropertyChanged on
                // VTO_sign and CheckEdit_VTO_OnChecked keep it in step with the document
                // afterwards.
                this.CheckEdit_VTO.EditValue = fDataSource.VTO_sign;

                // Each HLTextBox is prepared the same way: print template, a component name equal
                // to the document field key, the shared PrintGTD.AddedText, and finally its Text
                // bound two-way to the field object's StringValue. The same four steps recur for
                // g2, g8, g9, g14, g18, g21, g29, g30, g54 and g48.
                binding = new Binding("StringValue");
                binding.Source = data.gB;
                binding.Mode = BindingMode.TwoWay;
                this.gB.PrintTemplate = printGTD;
                gB.ComponentName = "gB";
                gB.AddedText = PrintGTD.AddedText;
                this.gB.SetBinding(HLTextBox.TextProperty, binding);

                //группа 1
                binding = new Binding("DirectionName");
                // The direction name is display-only, while the regime code and the feature write
                // back into data.Regime.
                binding.Source = data.Regime;
                binding.Mode = BindingMode.OneWay;
                this.g1_1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("RegimeCode");
                binding.Source = data.Regime;
                binding.Mode = BindingMode.TwoWay;
                this.g1_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("Feature");
                binding.Source = data.Regime;
                binding.Mode = BindingMode.TwoWay;
                this.g1_3.SetBinding(DevExpress.Xpf.Editors.ComboBoxEdit.EditValueProperty, binding);
                
                //группа 2
                binding = new Binding("StringValue");
                binding.Source = data.g2;
                binding.Mode = BindingMode.TwoWay;
                this.g2_1.PrintTemplate = printGTD;
                this.g2_1.ComponentName = "g2";
                this.g2_1.AddedText = PrintGTD.AddedText;
                this.g2_1.SetBinding(HLTextBox.TextProperty, binding);

                // With the transition-period flag set, three check boxes appear and are bound
                // two-way to the document's G2from14, G8from14 and G9from14 flags; without the
                // flag they are collapsed and this call binds nothing to them.
                if (BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT_5_12_0)
                {
                    this.checkG14.Visibility = Visibility.Visible;
                    this.checkG14.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, new Binding("G2from14") { Source = data, Mode = BindingMode.TwoWay });
                    this.checkG14_2.Visibility = Visibility.Visible;
                    this.checkG14_2.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, new Binding("G8from14") { Source = data, Mode = BindingMode.TwoWay });
                    this.checkG14_3.Visibility = Visibility.Visible;
                    this.checkG14_3.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, new Binding("G9from14") { Source = data, Mode = BindingMode.TwoWay });
                }
                else
                {
                    this.checkG14.Visibility = Visibility.Collapsed;
                    this.checkG14_2.Visibility = Visibility.Collapsed;
                    this.checkG14_3.Visibility = Visibility.Collapsed;
                }

                // The BIN and ITN beside graph 2 are one-way, so they show values computed on
                // data.g2 and cannot be edited here; the same pairing is repeated for g8, g9 and
                // g14.
                binding = new Binding("BINCommon");
                binding.Source = data.g2;
                binding.Mode = BindingMode.OneWay;
                this.g2_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("ITNCommon");
                binding.Source = data.g2;
                binding.Mode = BindingMode.OneWay;
                this.g2_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //группа 3
                this.g3_1.Text = "1";

                // DocumentCount here and GoodyCount below are computed by the document and shown
                // one-way.
                binding = new Binding("DocumentCount");
                binding.Source = data;
                binding.Mode = BindingMode.OneWay;
                this.g3_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //группа 4
                binding = new Binding("g4");
                // g4 and g4_1 are bound two-way; linkG4_Click can also call UpdateG4_1 on the
                // document after a confirmation.
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                this.g4.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
                binding = new Binding("g4_1");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                this.g4_1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("GoodyCount");
                binding.Source = data;
                binding.Mode = BindingMode.OneWay;
                this.g5.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("g6");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                // g6 is bound two-way; its input is limited to digits by g6_PreviewTextInput and
                // g6_PreviewKeyDown.
                this.g6.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //group 7
                binding = new Binding("g7");
                // No Mode is set for g7, so the default mode declared by the target property's
                // metadata applies.
                binding.Source = data;
                this.g7.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //графа 8
                binding = new Binding("StringValue");
                binding.Source = data.g8;
                binding.Mode = BindingMode.TwoWay;
                this.g8_1.PrintTemplate = printGTD;
                this.g8_1.ComponentName = "g8";
                this.g8_1.AddedText = PrintGTD.AddedText;
                this.g8_1.SetBinding(HLTextBox.TextProperty, binding);

                binding = new Binding("BINCommon");
                binding.Source = data.g8;
                binding.Mode = BindingMode.OneWay;
                this.g8_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("ITNCommon");
                binding.Source = data.g8;
                binding.Mode = BindingMode.OneWay;
                this.g8_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //графа 9
                binding = new Binding("StringValue");
                binding.Source = data.g9;
                binding.Mode = BindingMode.TwoWay;
                this.g9_1.PrintTemplate = printGTD;
                this.g9_1.ComponentName = "g9";
                this.g9_1.AddedText = PrintGTD.AddedText;
                this.g9_1.SetBinding(HLTextBox.TextProperty, binding);

                binding = new Binding("BINCommon");
                binding.Source = data.g9;
                binding.Mode = BindingMode.OneWay;
                this.g9_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("ITNCommon");
                binding.Source = data.g9;
                binding.Mode = BindingMode.OneWay;
                this.g9_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //графа 10
                binding = new Binding("Code");
                // g10 and g11 bind the Code of their sub-objects; linkG10_Click and linkG11_Click
                // hand those same objects to the dictionary picker, so a pick shows up here
                // through the binding.
                binding.Source = data.g10;
                binding.Mode = BindingMode.TwoWay;
                this.g10.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //графа 11
                binding = new Binding("Code");
                binding.Source = data.g11;
                binding.Mode = BindingMode.TwoWay;
                this.g11.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //графа 12
                binding = new Binding("g12");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                // g12 is bound two-way, but whether the user can type into it is decided later by
                // TableCosts_PropertyChanged from the cost-calculation mode.
                this.g12.SetBinding(CommonControl.NumericEdit.EditValueProperty, binding);

                //графа 14
                binding = new Binding("StringValue");
                binding.Source = data.g14;
                binding.Mode = BindingMode.TwoWay;
                this.g14_1.PrintTemplate = printGTD;
                this.g14_1.ComponentName = "g14";
                this.g14_1.AddedText = PrintGTD.AddedText;
                this.g14_1.SetBinding(HLTextBox.TextProperty, binding);

                binding = new Binding("BINCommon");
                binding.Source = data.g14;
                binding.Mode = BindingMode.OneWay;
                this.g14_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("ITNCommon");
                binding.Source = data.g14;
                binding.Mode = BindingMode.OneWay;
                this.g14_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //графа 15
                binding = new Binding("Code");
                binding.Source = data.g15;
                binding.Mode = BindingMode.TwoWay;
                // The code and the name of graph 15 go to separate editors: g15a holds the code
                // and the g15 combo the name, both on the same data.g15 object.
                this.g15a.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("Name");
                binding.Source = data.g15;
                binding.Mode = BindingMode.TwoWay;
                // Only this name binding sets LostFocus explicitly, so the g15 name is written to
                // the document when the combo loses focus, not on every keystroke; g16 and g17
                // keep whatever default trigger ComboBox.Text has.
                binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
                this.g15.SetBinding(System.Windows.Controls.ComboBox.TextProperty, binding);
                //графа 16
                binding = new Binding("Name");
                binding.Source = data.g16;
                binding.Mode = BindingMode.TwoWay;
                this.g16.SetBinding(System.Windows.Controls.ComboBox.TextProperty, binding);
                //графа 17
                binding = new Binding("Code");
                binding.Source = data.g17;
                binding.Mode = BindingMode.TwoWay;
                // As with graph 15, code and name of graph 17 are edited separately; linkG17_Click
                // and linkG17a_Click both open the picker on this same data.g17 object.
                this.g17a.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("Name");
                binding.Source = data.g17;
                binding.Mode = BindingMode.TwoWay;
                this.g17.SetBinding(System.Windows.Controls.ComboBox.TextProperty, binding);

                //графа 18
                binding = new Binding("StringValue");
                binding.Source = data.g18;
                binding.Mode = BindingMode.TwoWay;
                this.g18_1.PrintTemplate = printGTD;
                this.g18_1.ComponentName = "g18";
                this.g18_1.AddedText = PrintGTD.AddedText;
                this.g18_1.SetBinding(HLTextBox.TextProperty, binding);

                // The country code of graph 18 is display-only; it is set through the graph 18
                // pop-up rather than typed here.
                binding = new Binding("CountryCode");
                binding.Source = data.g18;
                binding.Mode = BindingMode.OneWay;
                this.g18_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
                //графа 19
                binding = new Binding("g19");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                // g19 is two-way, and g19_PreviewTextInput only lets single "0" or "1" characters
                // through.
                this.g19.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
                //графа 20

                binding = new Binding("Code");
                binding.Source = data.g20;
                binding.Mode = BindingMode.TwoWay;
                // Code, name and PlacePer of graph 20 are three independent two-way bindings on
                // data.g20, which linkG20_Click also passes to its picker.
                this.g20_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("Name");
                binding.Source = data.g20;
                binding.Mode = BindingMode.TwoWay;
                this.g20_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("PlacePer");
                binding.Source = data.g20;
                binding.Mode = BindingMode.TwoWay;
                this.g20_4.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
                //графа 21
                binding = new Binding("StringValue");
                binding.Source = data.g21;
                binding.Mode = BindingMode.TwoWay;
                this.g21_1.PrintTemplate = printGTD;
                this.g21_1.ComponentName = "g21";
                this.g21_1.AddedText = PrintGTD.AddedText;
                this.g21_1.SetBinding(HLTextBox.TextProperty, binding);

                binding = new Binding("CountryCode");
                binding.Source = data.g21;
                binding.Mode = BindingMode.OneWay;
                this.g21_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //графа 22
                binding = new Binding("g22gratis");
                binding.Source = data;
                binding.Mode = BindingMode.OneWay;
                // The free-of-charge amount of graph 22 is shown one-way from the document's
                // g22gratis; TableCosts_PropertyChanged switches this editor between writable and
                // read-only.
                this.g22_2.SetBinding(CommonControl.NumericEdit.EditValueProperty, binding);

                binding = new Binding("Code");
                // The currency code is bound on data.g22.Currency, the same object linkG22_Click
                // passes to the currency picker.
                binding.Source = data.g22.Currency;
                binding.Mode = BindingMode.TwoWay;
                this.g22_1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //графа 23
                binding = new Binding("g23");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                this.g23.SetBinding(CommonControl.NumericEdit.EditValueProperty, binding);

                //графа 24 сделка
                binding = new Binding("Code");
                binding.Source = data.g24;
                binding.Mode = BindingMode.TwoWay;
                this.g24_1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("Name");
                binding.Source = data.g24;
                binding.Mode = BindingMode.TwoWay;
                this.g24_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                //графа 25
                binding = new Binding("TransportModeCode");
                // The transport mode shown in g25 is stored in g21, and the one shown in g26 below
                // is stored in g18; linkG25_Click and linkG26_Click open the mode picker on those
                // same objects.
                binding.Source = data.g21;
                binding.Mode = BindingMode.TwoWay;
                this.g25.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("PrintG25");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                // The print check boxes for graphs 25 and 26 write two-way into the document's
                // PrintG25 and PrintG26 flags.
                this.cePrintG25.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, binding);

                //графа 26
                binding = new Binding("TransportModeCode");
                binding.Source = data.g18;
                binding.Mode = BindingMode.TwoWay;
                this.g26.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("PrintG26");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                this.cePrintG26.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, binding);
                //графа 27
                binding = new Binding("StringValue");
                binding.Source = data.g27;
                binding.Mode = BindingMode.TwoWay;
                // g27 is a plain text editor on the StringValue of data.g27, without the print
                // template set-up the HLTextBox fields get.
                this.g27.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
                //графа 29
                binding = new Binding("StringValue");
                binding.Source = data.g29;
                binding.Mode = BindingMode.TwoWay;
                this.g29.PrintTemplate = printGTD;
                this.g29.ComponentName = "g29";
                this.g29.AddedText = PrintGTD.AddedText;
                this.g29.SetBinding(HLTextBox.TextProperty, binding);
                //графа 30
                binding = new Binding("StringValue");
                // The g30 box shows g30_2, not g30; DoFormatChangeVer4 copies the g30 data into
                // g30_2 and rebinds this box for documents loaded in an older format.
                binding.Source = data.g30_2;
                binding.Mode = BindingMode.TwoWay;
                this.g30.PrintTemplate = printGTD;
                this.g30.ComponentName = "g30";
                this.g30.AddedText = PrintGTD.AddedText;
                this.g30.SetBinding(HLTextBox.TextProperty, binding);
                //графа 54
                binding = new Binding("StringValue");
                // Graph 54 shows the StringValue of the combined g50_g54 object, whose
                // ExecutionDate data_DateCalculateChanging may overwrite when the calculation date
                // changes.
                binding.Source = data.g50_g54;
                binding.Mode = BindingMode.TwoWay;
                this.g54.PrintTemplate = printGTD;
                this.g54.ComponentName = "g54";
                this.g54.AddedText = PrintGTD.AddedText;
                this.g54.SetBinding(HLTextBox.TextProperty, binding);

                //графа D
                this.gD.ItemsSource = data.CustomsDelegateList;

                // The nested goods editor receives whatever LayerManager holds at this moment, and
                // only then its data source; this is why LayerManager has to be set on this
                // control before DataSource.
                this.eGoods1.LayerManager = this.LayerManager;
                this.eGoods1.DataSource = data.Goodys[0];

                binding = new Binding("List");
                binding.Source = data.Goodys[0].g47;
                binding.Mode = BindingMode.TwoWay;
                // The g47 grid shows the List of the first goods item's g47; the eG47 pop-up
                // opened from GridG47_GotKeyboardFocus works on that same g47 object.
                this.GridG47.SetBinding(DevExpress.Xpf.Grid.GridControl.ItemsSourceProperty, binding);

                binding = new Binding("StringValue");
                binding.Source = data.g48;
                binding.Mode = BindingMode.TwoWay;
                this.g48.PrintTemplate = printGTD;
                this.g48.ComponentName = "g48";
                this.g48.AddedText = PrintGTD.AddedText;
                this.g48.SetBinding(HLTextBox.TextProperty, binding);

                // The cost-table handler is attached only when TableCosts exists, and is then
                // called once with a synthetic CalcCostMode change so that g12 and g22_2 get the
                // writability of the current mode right away; the handler ignores its sender, so
                // null is accepted there.
                if (value.TableCosts != null)
                {
                    value.TableCosts.PropertyChanged -= this.TableCosts_PropertyChanged;
                    value.TableCosts.PropertyChanged += this.TableCosts_PropertyChanged;
                    this.TableCosts_PropertyChanged(null, new PropertyChangedEventArgs("CalcCostMode"));
                }

                // The same remove-then-add pattern keeps one subscription to document property
                // changes and to the first goods item's preference list, even when the same
                // document is assigned again.
                data.PropertyChanged -= this.data_PropertyChanged;
                value.Goodys[0].PrefInfo.ListChanged -= this.PrefInfo_ListChanged;

                data.PropertyChanged += this.data_PropertyChanged;
                value.Goodys[0].PrefInfo.ListChanged += this.PrefInfo_ListChanged;

                // The document's Resolution is pushed one-way onto this control's
                // DeclarationScope.ResolutionProperty; the Open* methods in this file read
                // DataSource.Resolution directly instead.
                Binding setRes = new Binding("Resolution") { Source = data, Mode = BindingMode.OneWay };
                this.SetBinding(DeclarationScope.ResolutionProperty, setRes);
            }
        }

        /// <summary>
        /// Handles the document's DateCalculateChanging event. A date later than
        /// AppData.ActiveKey.StopDate is refused by setting Cancel and showing an error, and the
        /// handler returns before any question is asked. Otherwise, when the date really changes,
        /// the user decides whether the graph 54 execution date follows it; answering No leaves
        /// g50_g54.ExecutionDate as it was, and an unchanged date asks nothing.
        /// </summary>
        void data_DateCalculateChanging(object sender, DateCalculateChangingEventArgs e)
        {
            if (e.NewDate > BrokerDataClasses.AppData.ActiveKey.StopDate)
            {
                e.Cancel = true;
                MessageBox.Show("Невозможно установить дату расчета, больше чем дата окончания действия программы."
                            , "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if (e.OldDate != e.NewDate)
            {
                if (MessageBox.Show("Поменять дату заполнения (гр. 54) на новую дату?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Only the execution date of g50_g54 is changed here; the new calculation date
                    // itself is applied by the code that raised the event.
                    this.fDataSource.g50_g54.ExecutionDate = e.NewDate;
                }
            }
        }

        private void PriceInformation_HasDataChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// IsG42Gratis decides whether g22_2 is writable in the Auto_G54 mode, so a change
        /// re-applies the current cost mode, but only when the document has a cost table.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsG42Gratis" && this.DataSource.TableCosts != null)
            {
                this.TableCosts_PropertyChanged(null, new PropertyChangedEventArgs("CalcCostMode"));
            }

            if (e.PropertyName == "VTO_sign")
            {
                // VTO_sign changes are mirrored into the check box by hand, because the check box
                // is not bound.
                this.CheckEdit_VTO.IsChecked = fDataSource.VTO_sign;
            }
        }

        /// <summary>
        /// Реагируем на изменение режима расчета граф 12 и 22.
        /// </summary>
        private void TableCosts_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only CalcCostMode changes are acted on. Manual leaves both g12 and g22_2 writable;
            // Auto_G9 locks g22_2 and leaves g12 writable; Auto_G54 locks g12 and leaves g22_2
            // writable unless IsG42Gratis is set. Each branch sets style and IsReadOnly together,
            // and a mode value not listed leaves both editors as they were. DataSource.TableCosts
            // must be non-null here, and FindResource throws if a style key cannot be found.
            if (e.PropertyName == "CalcCostMode")
            {
                switch (this.DataSource.TableCosts.CalcCostMode)
                {
                    case CalcCostMode.Manual:
                        {
                            this.g12.Style = this.FindResource("GTDTextEdit") as System.Windows.Style;
                            this.g12.IsReadOnly = false;
                            this.g22_2.Style = this.FindResource("GTDTextEdit") as System.Windows.Style;
                            this.g22_2.IsReadOnly = false;
                            break;
                        }
                    case CalcCostMode.Auto_G9:
                        {
                            this.g22_2.Style = this.FindResource("NumericEditDisable") as System.Windows.Style;
                            this.g22_2.IsReadOnly = true;
                            this.g12.Style = this.FindResource("GTDTextEdit") as System.Windows.Style;
                            this.g12.IsReadOnly = false;
                            break;
                        }
                    case CalcCostMode.Auto_G54:
                        {
                            // Example: in Auto_G54 with IsG42Gratis true, g22_2 gets
                            // NumericEditDisable and is read-only, and g12 below is locked too, so
                            // neither cost editor can be typed into.
                            if (!this.DataSource.IsG42Gratis)
                            {
                                this.g22_2.Style = this.FindResource("GTDTextEdit") as System.Windows.Style;
                                this.g22_2.IsReadOnly = false;
                            }
                            else
                            {
                                this.g22_2.Style = this.FindResource("NumericEditDisable") as System.Windows.Style;
                                this.g22_2.IsReadOnly = true;
                            }

                            this.g12.Style = this.FindResource("NumericEditDisable") as System.Windows.Style;
                            this.g12.IsReadOnly = true;
                            break;
                        }
                }
            }
        }

        public void UslPriceLst_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
        }

        private void PrefInfo_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
        }

        private void canvas2_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Устанавливает фокус на 3 графу.
        /// </summary>
        public void SetFocus()
        {
            // g3_1 holds the fixed text "1" that the DataSource setter writes; it is not bound to
            // the document.
            Keyboard.Focus(this.g3_1);
        }

        /// <summary>
        /// Открывает форму для заполнения графы 2-ая.
        /// </summary>
        public void Open2()
        {
            // Each graph that has two form variants chooses the same way: Resolution 2 selects the
            // R2 form, and any other value, including 0 and 1, selects the older form.
            if (DataSource.Resolution == 2)
            {
                OpenG2ResolutionTwo();
            }
            else
            {
                OpenG2ResolutionOne();
            }
        }

        /// <summary>
        /// The form's DataSource is bound two-way to the document's g2 property, the form is added
        /// as a layer 10 units right of and below canvas2's top-left corner, with g2_1 as the last
        /// AddLayer argument, and logical focus in the form's focus scope goes to its
        /// DefaultElement. The other single-graph openers follow the same shape with their own
        /// graph, canvas and text box.
        /// </summary>
        private void OpenG2ResolutionOne()
        {
            Broker.GTD.eG2_ex form = new Broker.GTD.eG2_ex();
            Binding DSBinding = new Binding("g2");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            form.SetBinding(Broker.GTD.eG2_ex.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas2) + 10, (int)Canvas.GetTop(this.canvas2) + 10, form, this.g2_1);
            // Focus is set after AddLayer, so the form is already part of the layer host when its
            // focus scope is looked up.
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.DefaultElement);
        }

        private void OpenG2ResolutionTwo()
        {
            // The R2 variant differs only in the form type; binding, position and focus handling
            // match the first variant.
            Broker.GTD.R2.G2Components.eG2_ex_R2 form = new Broker.GTD.R2.G2Components.eG2_ex_R2();
            Binding DSBinding = new Binding("g2");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            form.SetBinding(Broker.GTD.R2.G2Components.eG2_ex_R2.DataSourceProperty, DSBinding);
            fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas2) + 10, (int)Canvas.GetTop(this.canvas2) + 10, form, this.g2_1);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.DefaultElement);
        }


        /// <summary>
        /// Focus entering canvas 2 opens the graph 2 form, except while the layer manager's DoBack
        /// flag is true. A focused link2 opens it unconditionally, and a focused g2_1 opens it only
        /// if the active layer is neither graph 2 form, so a second copy is not stacked over the
        /// first. The decision uses Keyboard.FocusedElement, not the arguments, so calls with null
        /// arguments from link clicks or OpenGraf open the form only when link2 or g2_1 holds focus
        /// at that moment.
        /// </summary>
        private void canvas2_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.fLayerManager.DoBack == true) return;

            if (Keyboard.FocusedElement == link2)
            {
                this.Open2();
                return;
            }


            if (Keyboard.FocusedElement is FrameworkElement)
            {
                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                // ActiveLayer is dereferenced here, so the layer manager must have an active layer
                // whenever g2_1 receives focus.
                if (fe == g2_1 && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG2_ex) && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G2Components.eG2_ex_R2))
                {
                    this.Open2();
                }
            }


        }

        /// <summary>
        /// Открывает форму для заполнению графы 8-я.
        /// </summary>
        public void Open8()
        {
            if (DataSource.Resolution == 2)
            {
                OpenG8ResolutionTwo();
            }
            else
            {
                OpenG8ResolutionOne();
            }
        }

        private void OpenG8ResolutionOne()
        {
            Broker.GTD.eG8_ex form = new Broker.GTD.eG8_ex();
            Binding DSBinding = new Binding("g8");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            form.SetBinding(Broker.GTD.eG8_ex.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas8) + 10, (int)Canvas.GetTop(this.canvas8) + 10, form, this.g8_1);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.DefaultElement);
        }

        private void OpenG8ResolutionTwo()
        {
            Broker.GTD.R2.G8Components.eG8_ex_R2 form = new Broker.GTD.R2.G8Components.eG8_ex_R2();
            Binding DSBinding = new Binding("g8");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            form.SetBinding(Broker.GTD.R2.G8Components.eG8_ex_R2.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas8) + 10, (int)Canvas.GetTop(this.canvas8) + 10, form, this.g8_1);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.DefaultElement);
        }

        /// <summary>
        /// Same decision as for graph 2, but here the focused element is cast to FrameworkElement
        /// without a type check, so this handler assumes focus is on a FrameworkElement.
        /// </summary>
        private void canvas8_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.fLayerManager.DoBack == true) return;
            if (Keyboard.FocusedElement == link8)
            {
                Open8();
                return;
            }

            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;

            if (fe == g8_1 && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG8_ex) && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G8Components.eG8_ex_R2))
            {
                Open8();
                return;
            }

        }

        /// <summary>
        /// Reuses the focus handler with null arguments; whether the graph 8 form opens depends on
        /// which element holds keyboard focus when the click is handled.
        /// </summary>
        private void link8_Click(object sender, RoutedEventArgs e)
        {
            canvas8_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Открывает форму для заполнению графы 14-я.
        /// </summary>
        public void Open14()
        {
            // Graph 14 follows the Resolution rule of Open2 with the eG14_ex forms, bound to the
            // document's g14 and placed next to canvas14.
            if (DataSource.Resolution == 2)
            {
                OpenG14ResolutionTwo();
            }
            else
            {
                OpenG14ResolutionOne();
            }
        }

        private void OpenG14ResolutionOne()
        {
            Broker.GTD.eG14_ex form = new Broker.GTD.eG14_ex();
            Binding DSBinding = new Binding("g14");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            form.SetBinding(Broker.GTD.eG14_ex.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas14) + 10, (int)Canvas.GetTop(this.canvas14) + 10, form, this.g14_1);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.DefaultElement);
        }

        private void OpenG14ResolutionTwo()
        {
            Broker.GTD.R2.G14Components.eG14_ex_R2 form = new Broker.GTD.R2.G14Components.eG14_ex_R2();
            Binding DSBinding = new Binding("g14");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            form.SetBinding(Broker.GTD.R2.G14Components.eG14_ex_R2.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas14) + 10, (int)Canvas.GetTop(this.canvas14) + 10, form, this.g14_1);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.DefaultElement);
        }

        private void canvas14_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.fLayerManager.DoBack == true) return;
            if (Keyboard.FocusedElement == link14)
            {
                Open14();
                return;
            }

            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
            if ((fe == g14_1) && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG14_ex) && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G14Components.eG14_ex_R2))
            {
                Open14();
                return;
            }
        }

        /// <summary>
        /// Like link8_Click, the decision is left to the graph 14 focus handler and to the element
        /// that holds focus.
        /// </summary>
        private void link14_Click(object sender, RoutedEventArgs e)
        {
            canvas14_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Открывает форму для заполнению графы 9-я.
        /// </summary>
        public void Open9()
        {
            // Graph 9 uses the same Resolution rule, binding and placement as graph 2, with
            // canvas9 and g9_1.
            if (DataSource.Resolution == 2)
            {
                OpenG9ResolutionTwo();
            }
            else
            {
                OpenG9ResolutionOne();
            }
        }

        private void OpenG9ResolutionOne()
        {
            Broker.GTD.eG9_ex form = new Broker.GTD.eG9_ex();
            Binding DSBinding = new Binding("g9");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            form.SetBinding(Broker.GTD.eG9_ex.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas9) + 10, (int)Canvas.GetTop(this.canvas9) + 10, form, this.g9_1);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.DefaultElement);
        }

        private void OpenG9ResolutionTwo()
        {
            Broker.GTD.R2.G9Components.eG9_ex_R2 form = new Broker.GTD.R2.G9Components.eG9_ex_R2();
            Binding DSBinding = new Binding("g9");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            form.SetBinding(Broker.GTD.R2.G9Components.eG9_ex_R2.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas9) + 10, (int)Canvas.GetTop(this.canvas9) + 10, form, this.g9_1);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.DefaultElement);
        }

        private void canvas9_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.fLayerManager.DoBack == true) return;
            if (Keyboard.FocusedElement == link9)
            {
                Open9();
                return;
            }

            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
            if (fe == g9_1 && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG9_ex) && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G9Components.eG9_ex_R2))
            {
                Open9();
                return;
            }

        }

        /// <summary>
        /// Routes through canvas9_GotKeyboardFocus so that a click and keyboard focus share one
        /// rule for opening the graph 9 form.
        /// </summary>
        private void link9_Click(object sender, RoutedEventArgs e)
        {
            canvas9_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Graph 18 uses eG18 for any Resolution other than 2 and the view-model based eG18_R2 for
        /// Resolution 2.
        /// </summary>
        public void Open18()
        {
            if (DataSource.Resolution == 2)
            {
                OpenG18ResolutionTwo();
            }
            else
            {
                OpenG18ResolutionOne();
            }
        }

        private void OpenG18ResolutionOne()
        {
            Broker.GTD.eG18 form = new Broker.GTD.eG18();
            Binding DSBinding = new Binding("g18");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            form.SetBinding(Broker.GTD.eG18.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas18) + 10, (int)Canvas.GetTop(this.canvas18) + 10, form, this.g18_1);
            // Both graph 18 variants put initial focus on the form's transport mode code editor
            // instead of a DefaultElement.
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.eTransportModeCode);
        }

        private void OpenG18ResolutionTwo()
        {
            // The R2 form receives a view model built from the g18 object present now instead of a
            // binding, so if the document's g18 is replaced while the form is open, the form keeps
            // working on the old object.
            var vm = new Broker.GTD.R2.G18Components.eG18R2ViewModel(DataSource.g18);
            var form = new Broker.GTD.R2.G18Components.eG18_R2(vm);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas18) + 10, (int)Canvas.GetTop(this.canvas18) + 10, form, this.g18_1);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.eTransportModeCode);
        }

        private void canvas18_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.fLayerManager.DoBack == true) return;
            if (Keyboard.FocusedElement == link18)
            {
                Open18();
                return;
            }

            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
            if (fe == g18_1 && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG18) && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G18Components.eG18_R2))
            {
                Open18();
                return;
            }

        }

        /// <summary>
        /// Graph 21 mirrors graph 18: eG21 bound to g21 for other resolutions, and for Resolution 2
        /// a view model wrapped around the g21 object present at opening.
        /// </summary>
        public void Open21()
        {
            if (DataSource.Resolution == 2)
            {
                OpenG21ResolutionTwo();
            }
            else
            {
                OpenG21ResolutionOne();
            }
        }

        private void OpenG21ResolutionOne()
        {
            Broker.GTD.eG21 form = new Broker.GTD.eG21();
            Binding DSBinding = new Binding("g21");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            form.SetBinding(Broker.GTD.eG21.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas21) + 10, (int)Canvas.GetTop(this.canvas21) + 10, form, this.g21_1);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.eTransportModeCode);
        }

        private void OpenG21ResolutionTwo()
        {
            var vm = new Broker.GTD.R2.G21Components.eG21R2ViewModel(DataSource.g21);
            var form = new Broker.GTD.R2.G21Components.eG21_R2(vm);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas21) + 10, (int)Canvas.GetTop(this.canvas21) + 10, form, this.g21_1);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.eTransportModeCode);
        }

        private void canvas21_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.fLayerManager.DoBack == true) return;
            if (Keyboard.FocusedElement == link21)
            {
                Open21();
                return;
            }

            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
            if (fe == g21_1 && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG21) && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G21Components.eG21_R2))
            {
                Open21();
                return;
            }

        }

        private void canvas28_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
        }

        private void canvas28a_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
        }



        /// <summary>
        /// Unlike the other graph forms, graph 30 binds one-way, so if the form replaces its
        /// DataSource value the document's g30_2 property is not updated; edits made inside the
        /// g30_2 object itself are shared, because the form holds that same object. There is a
        /// single variant regardless of Resolution, and focus goes to bAdd.
        /// </summary>
        public void Open30()
        {
            Broker.GTD.eG30_2 window = new Broker.GTD.eG30_2();
            Binding DSBinding = new Binding("g30_2");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.OneWay;
            window.SetBinding(Broker.GTD.eG30_2.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas30) + 10, (int)Canvas.GetTop(this.canvas30) + 10, window, this.g30);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(window), window.bAdd);
        }

        private void canvas30_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // DoBack and the link and text-box tests work as in the other canvas handlers; only
            // the graph 30 form type is checked because there is no second variant.
            if (this.fLayerManager.DoBack == true) return;
            if (Keyboard.FocusedElement == link30)
            {
                Open30();
                return;
            }

            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
            // The active-layer check compares with eG30_2, the form Open30 creates.
            if (fe == g30 && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG30_2))
            {
                Open30();
                return;
            }

        }

        #region g1_обработчики
        private void linkG1_Click(object sender, RoutedEventArgs e)
        {
            // Dictionary 9 is opened on the Regime object and its result is ignored, so focus
            // moves to g1_3 whether or not a value was picked.
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(9).Exec(this.DataSource.Regime, null);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(this), this.g1_3);
        }
        #endregion g1_обработчики

        #region g7
        private void link7_Click(object sender, RoutedEventArgs e)
        {
            // The picker works on a fresh record seeded with the current g7 code, not on the
            // document. Only when Exec returns true is the record's code copied back and focus
            // moved to g7, so cancelling leaves g7 untouched; if g7 holds code A and the user
            // picks B, r.Code becomes B and then g7 becomes B.
            BrokerDataClasses.Spr.sprMovementTypeRec r = new BrokerDataClasses.Spr.sprMovementTypeRec();
            r.Code = this.DataSource.g7;

            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(10, dt).Exec(r, null))
            {
                this.DataSource.g7 = r.Code;
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(this), this.g7);
            }
        }

        #endregion g7

        #region g10_обработчики
        private void linkG10_Click(object sender, RoutedEventArgs e)
        {
            // The g10 object itself goes to dictionary 1 for the document date; on success focus
            // moves on to g11, on false it stays where it was.
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dt).Exec(this.DataSource.g10, null))
            {
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(this), this.g11);
            }
        }
        #endregion g10_обработчики

        #region g11_обработчики

        private void linkG11_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            // Same picker as graph 10 but on g11, and focus returns to g11 itself after a
            // successful pick.
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dt).Exec(this.DataSource.g11, null))
            {
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(this), this.g11);
            }

        }

        #endregion g11_обработчики

        #region g15_обработчики

        private void linkG15_Click(object sender, RoutedEventArgs e)
        {

            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            // The picker writes into data.g15, which both g15 and g15a display; focus goes to the
            // code editor g15a after a successful pick.
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dt).Exec(this.DataSource.g15, null))
            {
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(this), this.g15a);
            }
        }

        #endregion g15_обработчики

        #region g16_обработчики
        private void linkG16_Click(object sender, RoutedEventArgs e)
        {
            // Graph 16 has only the name combo, and that is where focus returns after a successful
            // pick.
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dt).Exec(this.DataSource.g16, null))
            {
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(this), this.g16);
            }
        }
        #endregion g16_обработчики

        #region g17_обработчики
        private void linkG17_Click(object sender, RoutedEventArgs e)
        {

            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            // linkG17_Click and linkG17a_Click open the same picker on data.g17 and differ only in
            // whether focus then goes to the name combo or to the code editor.
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dt).Exec(this.DataSource.g17, null))
            {
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(this), this.g17);
            }
        }

        private void linkG17a_Click(object sender, RoutedEventArgs e)
        {

            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dt).Exec(this.DataSource.g17, null))
            {
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(this), this.g17a);
            }
        }
        #endregion g17_обработчики

        #region g18
        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            // The graph 18 link reuses the focus handler, so the form opens only if link18 or
            // g18_1 is focused at that moment.
            this.canvas18_GotKeyboardFocus(null, null);
        }
        #endregion g18

        #region g20
        private void linkG20_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            // Dictionary 25 is opened on the g20 object for the document date; on success focus
            // goes to the name editor g20_3.
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(25, dt).Exec(this.DataSource.g20, null))
            {
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(this), this.g20_3);
            }
        }
        #endregion g20

        #region g22

        private void linkG22_Click(object sender, RoutedEventArgs e)
        {

            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            // Dictionary 12 is called with only the currency object, unlike most pickers here,
            // which pass a second argument; focus moves to g22_2 only after a successful pick.
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(12, dt).Exec(DataSource.g22.Currency))
            {
                this.g22_2.Focus();
            }
        }
        #endregion g22

        #region g21
        private void Hyperlink_Click_3(object sender, RoutedEventArgs e)
        {
            // The graph 21 link reuses the focus handler, with the same dependence on the focused
            // element.
            this.canvas21_GotKeyboardFocus(null, null);
        }
        #endregion g21

        #region g25
        private void linkG25_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            // The mode picker edits g21, whose TransportModeCode g25 displays; its result is
            // ignored and focus always returns to g25.
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(13, dt).Exec(DataSource.g21);
            this.g25.Focus();
        }
        #endregion g25

        #region g26
        private void linkG26_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            // Same picker as for graph 25, but on g18, whose transport mode g26 displays.
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(13, dt).Exec(DataSource.g18);
            this.g26.Focus();
        }
        #endregion g26

        #region g29

        public void Open29()
        {
            // Graph 29 has one form, bound two-way to the document's g29 and focused on its
            // eCodeTO editor.
            Broker.GTD.eG29 window = new Broker.GTD.eG29();
            Binding DSBinding = new Binding("g29");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            window.SetBinding(Broker.GTD.eG29.DataSourceProperty, DSBinding);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas29) + 10, (int)Canvas.GetTop(this.canvas29) + 10, window, this.g29);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(window), window.eCodeTO);
        }

        private void canvas29_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Same opening rule as the other canvases, with linkG29, the g29 box and the eG29
            // type.
            if (this.fLayerManager.DoBack == true) return;
            if (Keyboard.FocusedElement == linkG29)
            {
                Open29();
                return;
            }

            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
            if (fe == g29 && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG29))
            {
                Open29();
                return;
            }

        }

        private void linkG29_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the focus handler, so the form opens only if linkG29 or g29 is focused at
            // that moment.
            this.canvas29_GotKeyboardFocus(null, null);
        }


        #endregion g29

        #region group30
        private void link30_Click(object sender, RoutedEventArgs e)
        {
            // Graph 30's link goes through canvas30_GotKeyboardFocus like the other graph links.
            this.canvas30_GotKeyboardFocus(null, null);
        }
        #endregion group30

        #region GridG47
        private void gridControl1_PreviewGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
        }

        private void canvas47_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
        }
        /// <summary>
        /// Unlike the canvas handlers, it does not check which element received focus: whenever
        /// DoBack is false and eG47 is not the active layer, focus reaching the grid opens eG47.
        /// The binding is OneTime on the first goods item's g47, so the form gets the g47 object
        /// present at opening and does not follow later replacements of it.
        /// </summary>
        public void GridG47_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.fLayerManager.DoBack == true) return;

            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;

            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG47))
            {
                Broker.GTD.eG47 window = new Broker.GTD.eG47();

                Binding DSBinding = new Binding("g47");
                DSBinding.Source = this.DataSource.Goodys[0];
                DSBinding.Mode = BindingMode.OneTime;
                window.SetBinding(Broker.GTD.eG47.DataSourceProperty, DSBinding);

                // The grid itself is passed to AddLayer in the place the canvas handlers pass
                // their text box.
                this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas47) + 10, (int)Canvas.GetTop(this.canvas47) + 10, window, this.GridG47);
            }
        }
        #endregion GridG47

        #region g48
        public void Open48()
        {
            // Graph 48 has a single form, bound two-way to the document's g48 and focused on its
            // ePaymentCode editor.
            Broker.GTD.eG48 window = new Broker.GTD.eG48();
            Binding DSBinding = new Binding("g48");
            DSBinding.Source = this.DataSource;
            DSBinding.Mode = BindingMode.TwoWay;
            window.SetBinding(Broker.GTD.eG48.DataSourceProperty, DSBinding);
            // The x position is canvas48's left edge plus 10 minus 100, so 90 units left of the
            // canvas; a canvas at left 500 gives a layer at 410.
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas48) + 10 - 100, (int)Canvas.GetTop(this.canvas48) + 10, window, this.g48);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(window), window.ePaymentCode);
        }

        private void canvas48_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.fLayerManager.DoBack == true) return;
            if (Keyboard.FocusedElement == link48)
            {
                Open48();
                return;
            }

            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
            // Here the test compares the focused element's DataContext with the g48 control, not
            // the element itself as the other canvas handlers do.
            if (fe.DataContext == g48 && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG48))
            {
                Open48();
                return;
            }
        }

        private void link48_Click(object sender, RoutedEventArgs e)
        {
            this.canvas48_GotKeyboardFocus(null, null);
        }
        #endregion g48

        #region g54
        /// <summary>
        /// Graph 54 uses the same Resolution rule as the other graphs with two form variants.
        /// </summary>
        public void Open54()
        {
            if (DataSource.Resolution == 2)
            {
                OpenG54ResolutionTwo();
            }
            else
            {
                OpenG54ResolutionOne();
            }
        }

        public void OpenG54ResolutionOne()
        {
            // Graph 54 forms get the whole document and G5X.G54 in their constructors instead of a
            // binding, and are placed 100 units left of canvas54 and 10 below its top; no focus
            // element is set here.
            Broker.GTD.eG54 form = new Broker.GTD.eG54(this.DataSource, Broker.GTD.G5X.G54);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas54) - 100, (int)Canvas.GetTop(this.canvas54) + 10, form, this.g54);
        }

        public void OpenG54ResolutionTwo()
        {
            Broker.GTD.R2.G54Components.eG54_R2 form = new Broker.GTD.R2.G54Components.eG54_R2(this.DataSource, Broker.GTD.G5X.G54);
            // The R2 variant takes the same constructor arguments and the same position as the
            // first variant.
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas54) - 100, (int)Canvas.GetTop(this.canvas54) + 10, form, this.g54);
        }

        private void canvas54_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.fLayerManager.DoBack == true) return;
            if (Keyboard.FocusedElement == link54)
            {
                Open54();
                return;
            }

            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
            // Both graph 54 form types are checked, so neither variant is opened a second time
            // over the other.
            if (fe == g54 && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG54) && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G54Components.eG54_R2))
            {
                Open54();
                return;
            }
        }

        private void link54_Click(object sender, RoutedEventArgs e)
        {
            // The graph 54 link reuses the focus handler and its dependence on the focused
            // element.
            this.canvas54_GotKeyboardFocus(null, null);
        }
        #endregion g54

        /// <summary>
        /// Enter - переход к следующему полю, F2 - открытие формы графы.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the next element in tab order, starting from the element that
            // raised the key event, and marks the key handled; OriginalSource must be a UIElement
            // for the cast.
            if (e.Key == Key.Return)
            {
                ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
                return;
            }

            if (e.Key == Key.F2)
            {
                // F2 dispatches on sender, the element the handler is attached to, rather than on
                // OriginalSource.
                OpenGraf(sender);
            }
        }

        /// <summary>
        /// Открывает форму заполнения графы, к которой относится поле.
        /// </summary>
        private void OpenGraf(object sender)
        {
            // Compares sender with the graph editors in order; the first match calls its handler
            // and returns, and an unlisted sender does nothing. Every target is called with null
            // arguments, so handlers that test their sender treat these calls as non-hyperlink
            // calls. Focus-handler targets still decide from Keyboard.FocusedElement: F2 on g2_2
            // reaches canvas2_GotKeyboardFocus, which opens the form only if link2 or g2_1 has
            // focus.
            if (sender == g1_1 || sender == g1_2 || sender == g1_3)
            {
                linkG1_Click(null, null);
                return;
            }
            if (sender == g2_1 || sender == g2_2 || sender == g2_3)
            {
                canvas2_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == g7)
            {
                link7_Click(null, null);
                return;
            }
            if (sender == g8_1 || sender == g8_2 || sender == g8_3)
            {
                canvas8_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == g9_1 || sender == g9_2 || sender == g9_3)
            {
                canvas9_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == g11)
            {
                linkG11_Click(null, null);
                return;
            }
            if (sender == g12)
            {
                // g12 opens the cost table dialog; because the sender is null, linkG12_Click does
                // not count its metric for this path.
                linkG12_Click(null, null);
                return;
            }
            if (sender == g14_1 || sender == g14_2 || sender == g14_3)
            {
                canvas14_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == g15 || sender == g15a)
            {
                linkG15_Click(null, null);
                return;
            }
            if (sender == g17 || sender == g17a)
            {
                linkG17_Click(null, null);
                return;
            }
            if (sender == g18_1 || sender == g18_2)
            {
                canvas18_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == g20_2)
            {
                linkG20_Click(null, null);
                return;
            }
            if (sender == g21_1 || sender == g21_2)
            {
                canvas21_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == g22_1 || sender == g22_2)
            {
                linkG22_Click(null, null);
                return;
            }
            if (sender == g23)
            {
                // g23 opens the currency list at the document's currency date.
                Hyperlink_Click_4(null, null);
                return;
            }
            if (sender == g24_1)
            {
                // The two deal editors of graph 24 use different dictionaries: g24_1 opens
                // dictionary 46, and g24_2 opens dictionary 45 with the current record.
                Hyperlink_Click(null, null);
                return;
            }
            if (sender == g24_2)
            {
                OpenG24_2(null, null);
                return;
            }
            if (sender == g25)
            {
                linkG25_Click(null, null);
                return;
            }
            if (sender == g26)
            {
                linkG26_Click(null, null);
                return;
            }
            if (sender == g29)
            {
                linkG29_Click(null, null);
                return;
            }
            if (sender == g30)
            {
                canvas30_GotKeyboardFocus(null, null);
                return;
            }
        }

        private void g23_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
        }

        private void Hyperlink_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            // This link behaves like focusing graph 2, subject to the same focused-element checks.
            canvas2_GotKeyboardFocus(null, null);
        }

        private void g22_2_ToolTipOpening(object sender, System.Windows.Controls.ToolTipEventArgs e)
        {
        }

        private void g44_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click on a mapped editor acts exactly like F2 on it.
            OpenGraf(sender);
        }

        private void g15_Loaded(object sender, RoutedEventArgs e)
        {
            // The editable text part of the combo's template is looked up by its standard name
            // PART_EditableTextBox and forced to upper-case input; when the template has no such
            // part, as with a non-editable combo, nothing changes. g16 and g17 below do the same.
            var t = g15.Template.FindName("PART_EditableTextBox", g15) as TextBox;
            if (t != null) { t.CharacterCasing = CharacterCasing.Upper; }
        }
        private void g16_Loaded(object sender, RoutedEventArgs e)
        {
            var t = g16.Template.FindName("PART_EditableTextBox", g16) as TextBox;
            if (t != null) { t.CharacterCasing = CharacterCasing.Upper; }
        }
        private void g17_Loaded(object sender, RoutedEventArgs e)
        {
            var t = g17.Template.FindName("PART_EditableTextBox", g17) as TextBox;
            if (t != null) { t.CharacterCasing = CharacterCasing.Upper; }
        }

        private void g7_KeyUp(object sender, KeyEventArgs e)
        {
        }


        public void OpenB()
        {
            Broker.GTD.eGB form = new Broker.GTD.eGB();
            // gB is assigned to the form directly, not bound, so the form works on the gB object
            // present at opening.
            form.DataSource = this.DataSource.gB;

            // The x position is canvasB's left edge plus 10 minus 370, so 360 units left of the
            // canvas.
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvasB) + 10 - 370, (int)Canvas.GetTop(this.canvasB) + 10, form, this.gB);
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(form), form.DefaultElement);
        }



        private void canvasB_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {

            if (this.fLayerManager.DoBack == true) return;
            if (Keyboard.FocusedElement == linkgB)
            {
                this.OpenB();
                return;
            }


            // As in canvas 2's handler, the FrameworkElement type is checked before the cast, so
            // focus on another kind of element simply opens nothing.
            if (Keyboard.FocusedElement is FrameworkElement)
            {
                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                if (fe == gB && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eGB))
                {
                    this.OpenB();
                }
            }


        }

        private void linkgB_Click(object sender, RoutedEventArgs e)
        {
            // The gB link goes through the focus handler like the other graph links.
            this.canvasB_GotKeyboardFocus(null, null);
        }

        private void g42_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
        }

        private void g42_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
        }

        private void g42_Spin(object sender, DevExpress.Xpf.Editors.SpinEventArgs e)
        {
        }

        private void g42_EditorActivated(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void g42_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
        }

        private void g42_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void Hyperlink_Click_4(object sender, RoutedEventArgs e)
        {
            // Without a document there is no currency list to open, so nothing happens; otherwise
            // the list opens at the document's CurrencyDate.
            if (this.DataSource != null)
            {
                this.DataSource.CurrencyList.OpenCurrency(this.DataSource.CurrencyDate);
            }
        }

        public void linkG12_Click(object sender, RoutedEventArgs e)
        {
            // Public and safe to call before a document is attached, since it returns without a
            // document.
            if (this.DataSource == null)
                return;

            // The metric is counted only for hyperlink clicks; OpenGraf passes a null sender, so
            // F2 on g12 opens the dialog without counting it.
            if (sender is Hyperlink)
            {
                CommonLib.Services.Metrics.Inc("dt_form_total_table_costs_g12");
            }

            this.OpenTotalTableCostsDialog("Общая таблица расходов (ДТ)");
        }

        private void OpenTotalTableCostsDialog(string title)
        {
            // Resolution 2 selects the R2 cost window and any other value selects the first one;
            // both get the same title and the document's TableCosts.
            if (this.DataSource.Resolution == 2)
            {
                OpenTotalTableCostsResolutionTwo(title);
            }
            else
            {
                OpenTotalTableCostsResolutionOne(title);
            }
        }

        private void OpenTotalTableCostsResolutionOne(string title)
        {
            Broker.TotalTableCostsWindow window = new TotalTableCostsWindow(false);
            // Both windows are modal and owned by the layer manager's owner window, so
            // LayerManager must be assigned, and the calling handler does not continue until the
            // window closes.
            window.Owner = this.LayerManager.Owner;
            window.Title = title;
            window.DataSource = this.DataSource.TableCosts;
            window.ShowDialog();
        }

        private void OpenTotalTableCostsResolutionTwo(string title)
        {
            Broker.R2.TotalTableCostsWindow_R2 window = new Broker.R2.TotalTableCostsWindow_R2(false, null);
            window.Owner = this.LayerManager.Owner;
            window.Title = title;
            window.DataSource = this.DataSource.TableCosts;
            window.ShowDialog();
        }

        private void g19_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Only a text input of exactly "0" or "1" passes; anything else, including a
            // multi-character composition such as "01", is marked handled and never reaches g19.
            if (e.Text != "0" && e.Text != "1")
            {
                e.Handled = true;
            }
        }

        private void linkG22_2_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataSource == null)
                return;
            if (sender is Hyperlink)
            {
                // Same dialog as linkG12_Click but a different metric name, so openings from the
                // graph 22 link are counted separately.
                CommonLib.Services.Metrics.Inc("dt_form_total_table_costs_g22");
            }
            this.OpenTotalTableCostsDialog("Общая таблица расходов (ДТ)");
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Dictionary 46 is opened without a document date on the g24 object; the result is
            // ignored and focus always returns to g24_1.
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(46).Exec(this.DataSource.g24);
            this.g24_1.Focus();
        }

        private void OpenG24_2(object sender, RoutedEventArgs e)
        {
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            // Dictionary 45 is taken for the document date, and the g24 object is passed together
            // with the record that dictionary finds for it.
            BaseDict.BaseDictionary dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(45, dt);
            dict.Exec(this.DataSource.g24, dict.GetDictionaryRecord(this.DataSource.g24));
            this.g24_2.Focus();
        }

        private void DealPropertiesLink_Click(object sender, RoutedEventArgs e)
        {
            // The deal properties link opens the same dictionary as F2 on g24_2.
            OpenG24_2(null, null);
        }

        private void eGoods1_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void gA2_EditValueChanging(object sender, DevExpress.Xpf.Editors.EditValueChangingEventArgs e)
        {
        }

        private void gA2_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
        }

        private void gA2_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
        }

        private void fDataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Переход на новый формат гр30 с версии 4.
        /// </summary>
        private void DoFormatChangeVer4()
        {
            // Copies g30 into g30_2 and, for every goods item, the delivery terms into
            // GoodsItemDeliveryTerms2, all through Assign. It then prepares the g30 box exactly as
            // the setter does, with a freshly fetched template, and finally records version 4 both
            // in LoadedVersion and through SetVerObject(4).
            this.fDataSource.g30_2.Assign(this.fDataSource.g30);

            foreach(BrokerDataClasses.GTDGoody g in this.fDataSource.Goodys)
            {
                // Every goods item is migrated here, not only the first one that the form
                // displays.
                g.g31.GoodsItemDeliveryTerms2.Assign(g.g31.GoodsItemDeliveryTerms);
            }

            RepoLibrary.PrintTemplate prt = BrokerDataClasses.AppData.Report.GetTemplate(1);
            Binding binding = new Binding("StringValue");
            binding.Source = this.fDataSource.g30_2;
            binding.Mode = BindingMode.TwoWay;
            this.g30.PrintTemplate = prt;
            g30.ComponentName = "g30";
            g30.AddedText = PrintGTD.AddedText;
            this.g30.SetBinding(RepoLibrary.HLTextBox.TextProperty, binding);

            // The version is recorded only after the data has been moved, so a document marked 4
            // always has its g30_2 filled from g30.
            this.fDataSource.LoadedVersion = 4;
            this.fDataSource.SetVerObject(4);
        }

        /// <summary>
        /// Переход на новый формат с версии 5
        /// </summary>
        private void DoFormatChangeVer5()
        {
            //23.1 отбросить имя при перевыборе вида транспорта из формы ЖД
            //23.2 отбросить дат/время при перевыборе вида транспорта из формы ЖД
            if (this.fDataSource.g18.TransportModeCode == "30")
            {
                // Only when g18 has transport mode code "30": each entry whose TransportSign is
                // false has its TransportIdentifier moved into ActiveTransportIdentifier and
                // cleared, while entries with the sign set keep their identifier. The g21 loop
                // below does the same for g21.
                for (int i = 0; i < DataSource.g18.List.Count; i++)
                {
                    if (this.DataSource.g18.List[i].TransportSign == false)
                    {
                        this.fDataSource.g18.List[i].ActiveTransportIdentifier = this.fDataSource.g18.List[i].TransportIdentifier;
                        this.fDataSource.g18.List[i].TransportIdentifier = "";
                    }
                }
            }

            if (this.fDataSource.g21.TransportModeCode == "30")
            {
                for (int i = 0; i < DataSource.g21.List.Count; i++)
                {
                    if (this.DataSource.g21.List[i].TransportSign == false)
                    {
                        this.fDataSource.g21.List[i].ActiveTransportIdentifier = this.fDataSource.g21.List[i].TransportIdentifier;
                        this.fDataSource.g21.List[i].TransportIdentifier = "";
                    }
                }
            }
            // The string values of g18 and g21 are recomputed whatever their mode code, so the
            // displayed text matches the moved identifiers.
            this.fDataSource.g18.ReCalcStringValue();
            this.fDataSource.g21.ReCalcStringValue();

            //27. Изменить код страны гр29
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.fDataSource);
            // The country dictionary is fetched with the extra argument 570 for the document date
            // and cast to sprCountry; each g29 country code is looked up and replaced by the
            // record's Code, and codes the dictionary does not find are left as they were.
            BrokerDataClasses.Spr.sprCountry countries = (BrokerDataClasses.Spr.sprCountry)BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, 570, dt);
            for (int i = 0; i < DataSource.g29.List.Count; i++)
            {
                BrokerDataClasses.Spr.sprCountryRec r1 = countries.GetCountryByCode(DataSource.g29.List[i].CountryCode);
                if (r1 != null)
                {
                    DataSource.g29.List[i].CountryCode = r1.Code;
                }
            }


            //гр.31.4
            for (int i = 0; i < DataSource.Goodys.Count; i++)
            {
                // Group descriptions and g31 text are recomputed for every goods item, then the
                // g50_g54 and g29 texts, after the data they depend on has been converted.
                DataSource.Goodys[i].g31.GoodsGroupDescription.ReCalcStringValue();
                DataSource.Goodys[i].g31.ReCalcStringValue();
            }

            this.fDataSource.g50_g54.ReCalcStringValue();
            this.fDataSource.g29.ReCalcStringValue();

            // As in the version 4 step, the version is recorded only after all conversions are
            // done.
            this.fDataSource.LoadedVersion = 5;
            this.fDataSource.SetVerObject(5);
        }

        /// <summary>
        /// Переход на прошлый формат с версии 5
        /// </summary>
        private void DoFormatChangeVer5To4()
        {
            //23.1 отбросить имя при перевыборе вида транспорта из формы ЖД
            //23.2 отбросить дат/время при перевыборе вида транспорта из формы ЖД
            if (this.fDataSource.g18.TransportModeCode == "30")
            {
                // Reverses the version 5 move for mode code "30": an entry with a non-empty
                // ActiveTransportIdentifier gets it back as TransportIdentifier, the active
                // identifier is cleared and TransportSign becomes false; every other entry gets
                // TransportSign true. An entry with sign false and identifier A1 becomes active A1
                // in version 5 and returns to A1 with sign false, while one with sign false and an
                // empty identifier moves nothing and returns with sign true.
                for (int i = 0; i < DataSource.g18.List.Count; i++)
                {
                    if (!String.IsNullOrEmpty(this.fDataSource.g18.List[i].ActiveTransportIdentifier))
                    {
                        this.fDataSource.g18.List[i].TransportIdentifier = this.fDataSource.g18.List[i].ActiveTransportIdentifier;
                        this.fDataSource.g18.List[i].ActiveTransportIdentifier = "";
                        this.fDataSource.g18.List[i].TransportSign = false;
                    }
                    else
                    {
                        this.fDataSource.g18.List[i].TransportSign = true;
                    }
                }
            }

            if (this.fDataSource.g21.TransportModeCode == "30")
            {
                for (int i = 0; i < DataSource.g21.List.Count; i++)
                {
                    if (!String.IsNullOrEmpty(this.fDataSource.g21.List[i].ActiveTransportIdentifier))
                    {
                        this.fDataSource.g21.List[i].TransportIdentifier = this.fDataSource.g21.List[i].ActiveTransportIdentifier;
                        this.fDataSource.g21.List[i].ActiveTransportIdentifier = "";
                        this.fDataSource.g21.List[i].TransportSign = false;
                    }
                    else
                    {
                        this.fDataSource.g21.List[i].TransportSign = true;
                    }
                   
                }
            }

            this.fDataSource.g18.ReCalcStringValue();
            this.fDataSource.g21.ReCalcStringValue();

            //27. Изменить код страны гр29 на двухбуквенный
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.fDataSource);
            // Same country lookup as in DoFormatChangeVer5, but the code written back is the
            // record's CodeLat2, so g29 codes are converted in the opposite direction.
            BrokerDataClasses.Spr.sprCountry countries = (BrokerDataClasses.Spr.sprCountry)BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, 570, dt);
            for (int i = 0; i < DataSource.g29.List.Count; i++)
            {
                BrokerDataClasses.Spr.sprCountryRec r1 = countries.GetCountryByCode(DataSource.g29.List[i].CountryCode);
                if (r1 != null)
                {
                    DataSource.g29.List[i].CountryCode = r1.CodeLat2;
                }
            }

            //гр.31.4
            for (int i = 0; i < DataSource.Goodys.Count; i++)
            {
                DataSource.Goodys[i].g31.GoodsGroupDescription.ReCalcStringValue();
                DataSource.Goodys[i].g31.ReCalcStringValue();
            }

            this.fDataSource.g50_g54.ReCalcStringValue();
            this.fDataSource.g29.ReCalcStringValue();

            // The document is marked as version 4 again, both in LoadedVersion and through
            // SetVerObject.
            this.fDataSource.LoadedVersion = 4;
            this.fDataSource.SetVerObject(4);
        }

        /// <summary>
        /// Вызывается в конце загрузке декларации (Obj_merge_Form)
        /// </summary>
        public void DoFormatChanges()
        {
            // Chooses a migration from LoadedVersion and whether IsNewFormatDT holds for the
            // document's DateCalculate. Version 5 with an old-format date goes back to 4; below 4
            // with a new-format date gets both steps, 4 then 5; below 4 with an old-format date
            // gets only step 4; version 4 with a new-format date gets step 5. Any other case, for
            // example 4 with an old-format date or 5 with a new-format date, changes nothing and
            // shows no message. A document loaded as version 3 with a new-format date thus ends at
            // LoadedVersion 5.
            if(this.fDataSource.LoadedVersion == 5 && !BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsNewFormatDT(this.fDataSource.DateCalculate))
            {
                DoFormatChangeVer5To4();
                MessageBox.Show("Выполнен переход на версию форматов 5.0.2. Проверьте 18, 21 графы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {

                if (this.fDataSource.LoadedVersion < 4 && BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsNewFormatDT(this.fDataSource.DateCalculate))
                {
                    // The version 4 step has to run first, because the version 5 step leaves g30_2
                    // and the delivery terms alone and relies on them being already migrated.
                    DoFormatChangeVer4();
                    DoFormatChangeVer5();
                    MessageBox.Show("Выполнен переход на версию форматов 5.0.3. Проверьте 18, 21, 30, 31.5 графы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    if (this.fDataSource.LoadedVersion < 4 && !BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsNewFormatDT(this.fDataSource.DateCalculate))
                    {
                        DoFormatChangeVer4();
                        MessageBox.Show("Выполнен переход на версию форматов 5.0.2. Проверьте 30, 31.5 графы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        if (this.fDataSource.LoadedVersion == 4 && BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsNewFormatDT(this.fDataSource.DateCalculate))
                        {
                            DoFormatChangeVer5();
                            MessageBox.Show("Выполнен переход на версию форматов 5.0.3. Проверьте 18, 21 графы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Открыть форму "Help" для текущего поля ввода
        /// </summary>
        public void OpenHelp()
        {
            // Picks the help topic from the first check that matches, in this fixed order: for
            // most graphs, keyboard focus inside the graph's canvas, then the type of the layer
            // manager's first layer. Because the order is fixed, focus inside canvas3 while the
            // first layer is eG8_ex gives "g3", since canvas3 is tested before the eG8_ex layer,
            // while a first layer of eG2_ex wins over focus in canvas3. When nothing matches, the
            // request goes to the goods editor's own OpenHelp.
            if (this.canvas1.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(this.DataSource, "g1");
            }
            else
            {
                if (this.canvas2.IsKeyboardFocusWithin)
                {
                    Helper.OpenInstruction(this.DataSource, "g2");
                }
                else
                {
                    // This method uses GetFirstLayer, while the focus handlers test ActiveLayer.
                    if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eG2_ex || this.fLayerManager.GetFirstLayer() is Broker.GTD.R2.G2Components.eG2_ex_R2)
                    {
                        Helper.OpenInstruction(this.DataSource, "g2");
                    }
                    else
                    {
                        if (this.canvas3.IsKeyboardFocusWithin)
                        {
                            Helper.OpenInstruction(this.DataSource, "g3");
                        }
                        else
                        {
                            if (this.canvas4.IsKeyboardFocusWithin)
                            {
                                Helper.OpenInstruction(this.DataSource, "g4");
                            }
                            else
                            {
                                if (this.canvas5.IsKeyboardFocusWithin)
                                {
                                    Helper.OpenInstruction(this.DataSource, "g5");
                                }
                                else
                                {
                                    if (this.canvas6.IsKeyboardFocusWithin)
                                    {
                                        Helper.OpenInstruction(this.DataSource, "g6");
                                    }
                                    else
                                    {
                                        if (this.canvas7.IsKeyboardFocusWithin)
                                        {
                                            Helper.OpenInstruction(this.DataSource, "g7");
                                        }
                                        else
                                        {
                                            if (this.canvas8.IsKeyboardFocusWithin)
                                            {
                                                Helper.OpenInstruction(this.DataSource, "g8");
                                            }
                                            else
                                            {
                                                if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eG8_ex || this.fLayerManager.GetFirstLayer() is Broker.GTD.R2.G8Components.eG8_ex_R2)
                                                {
                                                    Helper.OpenInstruction(this.DataSource, "g8");
                                                }
                                                else
                                                {
                                                    if (this.canvas9.IsKeyboardFocusWithin)
                                                    {
                                                        Helper.OpenInstruction(this.DataSource, "g9");
                                                    }
                                                    else
                                                    {
                                                        if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eG9_ex || this.fLayerManager.GetFirstLayer() is Broker.GTD.R2.G9Components.eG9_ex_R2)
                                                        {
                                                            Helper.OpenInstruction(this.DataSource, "g9");
                                                        }
                                                        else
                                                        {
                                                            if (this.canvas11.IsKeyboardFocusWithin)
                                                            {
                                                                Helper.OpenInstruction(this.DataSource, "g11");
                                                            }
                                                            else
                                                            {
                                                                if (this.canvas12.IsKeyboardFocusWithin)
                                                                {
                                                                    Helper.OpenInstruction(this.DataSource, "g12");
                                                                }
                                                                else
                                                                {
                                                                    if (this.canvas14.IsKeyboardFocusWithin)
                                                                    {
                                                                        Helper.OpenInstruction(this.DataSource, "g14");
                                                                    }
                                                                    else
                                                                    {
                                                                        if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eG14_ex || this.fLayerManager.GetFirstLayer() is Broker.GTD.R2.G14Components.eG14_ex_R2)
                                                                        {
                                                                            Helper.OpenInstruction(this.DataSource, "g14");
                                                                        }
                                                                        else
                                                                        {
                                                                            if (this.canvas15.IsKeyboardFocusWithin)
                                                                            {
                                                                                Helper.OpenInstruction(this.DataSource, "g15");
                                                                            }
                                                                            else
                                                                            {
                                                                                if (this.canvas15a.IsKeyboardFocusWithin)
                                                                                {
                                                                                    Helper.OpenInstruction(this.DataSource, "g15a");
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (this.canvas16.IsKeyboardFocusWithin)
                                                                                    {
                                                                                        Helper.OpenInstruction(this.DataSource, "g16");
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (this.canvas17.IsKeyboardFocusWithin)
                                                                                        {
                                                                                            Helper.OpenInstruction(this.DataSource, "g17");
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (this.canvas17a.IsKeyboardFocusWithin)
                                                                                            {
                                                                                                Helper.OpenInstruction(this.DataSource, "g17a");
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (this.canvas18.IsKeyboardFocusWithin)
                                                                                                {
                                                                                                    Helper.OpenInstruction(this.DataSource, "g18");
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (fLayerManager.GetFirstLayer() is Broker.GTD.eG18 || fLayerManager.GetFirstLayer() is Broker.GTD.R2.G18Components.eG18_R2)
                                                                                                    {
                                                                                                        Helper.OpenInstruction(this.DataSource, "g18");
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        if (this.canvas19.IsKeyboardFocusWithin)
                                                                                                        {
                                                                                                            Helper.OpenInstruction(this.DataSource, "g19");
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            if (this.canvas20.IsKeyboardFocusWithin)
                                                                                                            {
                                                                                                                Helper.OpenInstruction(this.DataSource, "g20");
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                if (this.canvas21.IsKeyboardFocusWithin)
                                                                                                                {
                                                                                                                    Helper.OpenInstruction(this.DataSource, "g21");
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eG21 || fLayerManager.GetFirstLayer() is Broker.GTD.R2.G21Components.eG21_R2)
                                                                                                                    {
                                                                                                                        Helper.OpenInstruction(this.DataSource, "g21");
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        if (this.canvas22.IsKeyboardFocusWithin)
                                                                                                                        {
                                                                                                                            Helper.OpenInstruction(this.DataSource, "g22");
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            if (this.canvas23.IsKeyboardFocusWithin)
                                                                                                                            {
                                                                                                                                Helper.OpenInstruction(this.DataSource, "g23");
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {

                                                                                                                                if (this.canvas24.IsKeyboardFocusWithin)
                                                                                                                                {
                                                                                                                                    Helper.OpenInstruction(this.DataSource, "g24");
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    if (this.canvas25.IsKeyboardFocusWithin)
                                                                                                                                    {
                                                                                                                                        Helper.OpenInstruction(this.DataSource, "g25");
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        if (this.canvas26.IsKeyboardFocusWithin)
                                                                                                                                        {
                                                                                                                                            Helper.OpenInstruction(this.DataSource, "g26");
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            if (this.canvas29.IsKeyboardFocusWithin)
                                                                                                                                            {
                                                                                                                                                Helper.OpenInstruction(this.DataSource, "g29");
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eG29)
                                                                                                                                                {
                                                                                                                                                    Helper.OpenInstruction(this.DataSource, "g29");
                                                                                                                                                }
                                                                                                                                                else
                                                                                                                                                {
                                                                                                                                                    if (this.canvas30.IsKeyboardFocusWithin)
                                                                                                                                                    {
                                                                                                                                                        Helper.OpenInstruction(this.DataSource, "g30");
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eG30_2)
                                                                                                                                                        {
                                                                                                                                                            Helper.OpenInstruction(this.DataSource, "g30");
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                        {
                                                                                                                                                            if (this.canvas47.IsKeyboardFocusWithin)
                                                                                                                                                            {
                                                                                                                                                                Helper.OpenInstruction(this.DataSource, "g47");
                                                                                                                                                            }
                                                                                                                                                            else
                                                                                                                                                            {
                                                                                                                                                                if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eG47)
                                                                                                                                                                {
                                                                                                                                                                    Helper.OpenInstruction(this.DataSource, "g47");
                                                                                                                                                                }
                                                                                                                                                                else
                                                                                                                                                                {
                                                                                                                                                                    if (this.canvasB.IsKeyboardFocusWithin)
                                                                                                                                                                    {
                                                                                                                                                                        Helper.OpenInstruction(this.DataSource, "gB");
                                                                                                                                                                    }
                                                                                                                                                                    else
                                                                                                                                                                    {
                                                                                                                                                                        if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eGB)
                                                                                                                                                                        {
                                                                                                                                                                            Helper.OpenInstruction(this.DataSource, "gB");
                                                                                                                                                                        }
                                                                                                                                                                        else
                                                                                                                                                                        {
                                                                                                                                                                            if (this.canvas48.IsKeyboardFocusWithin)
                                                                                                                                                                            {
                                                                                                                                                                                Helper.OpenInstruction(this.DataSource, "g48");
                                                                                                                                                                            }
                                                                                                                                                                            else
                                                                                                                                                                            {
                                                                                                                                                                                if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eG48)
                                                                                                                                                                                {
                                                                                                                                                                                    Helper.OpenInstruction(this.DataSource, "g48");
                                                                                                                                                                                }
                                                                                                                                                                                else
                                                                                                                                                                                {
                                                                                                                                                                                    if (this.canvas54.IsKeyboardFocusWithin)
                                                                                                                                                                                    {
                                                                                                                                                                                        Helper.OpenInstruction(this.DataSource, "g54");
                                                                                                                                                                                    }
                                                                                                                                                                                    else
                                                                                                                                                                                    {
                                                                                                                                                                                        if (this.fLayerManager.GetFirstLayer() is Broker.GTD.eG54 || this.fLayerManager.GetFirstLayer() is Broker.GTD.R2.G54Components.eG54_R2)
                                                                                                                                                                                        {
                                                                                                                                                                                            Helper.OpenInstruction(this.DataSource, "g54");
                                                                                                                                                                                        }
                                                                                                                                                                                        else
                                                                                                                                                                                        {
                                                                                                                                                                                            // The goods editor gets the request only after every
                                                                                                                                                                                            // header graph and header pop-up check has failed.
                                                                                                                                                                                            eGoods1.OpenHelp();
                                                                                                                                                                                        }
                                                                                                                                                                                    }
                                                                                                                                                                                }
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void g6_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Null, empty or multi-character inputs are passed through untouched; only single
            // characters are filtered.
            if (e.Text == null || e.Text == "" || e.Text.Length != 1) return;

            // char.IsDigit accepts any Unicode decimal digit, not only ASCII 0 to 9, so other
            // scripts' digits also pass.
            if (!char.IsDigit(e.Text[0])) e.Handled = true;
        }

        private void g6_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is also blocked at key-down level, so it cannot reach g6 by that route either.
            if (e.Key == Key.Space) e.Handled = true;
        }

        private void linkG4_Click(object sender, RoutedEventArgs e)
        {
            // g4_1 is recomputed only after the user confirms; answering No leaves the document
            // unchanged.
            if(System.Windows.MessageBox.Show("Пересчитать графу 4?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question)==MessageBoxResult.Yes)
            {
                this.fDataSource.UpdateG4_1();
            }
        }

        /// <summary>
        /// Reading returns the document's VTO_sign. Setting true does not set the flag itself but
        /// opens the DevideGoodsbyVTO dialog modally on the document; setting false clears the flag
        /// if it was set.
        /// </summary>
        public bool VTOSign_Proxy_to_GTD
        {
            get
            {
                return this.fDataSource.VTO_sign;
            }
            set
            {
                if (value == true)
                {
                    DevideGoodsbyVTO window = new DevideGoodsbyVTO(this.fDataSource);
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ShowDialog();
                }
                else
                {
                    if (this.fDataSource.VTO_sign == true)
                    {
                        this.fDataSource.VTO_sign = false;
                    }
                }
            }
        }

        private void CheckEdit_VTO_OnChecked(object sender, RoutedEventArgs e)
        {
            // Checking the box while VTO_sign is false opens the splitting dialog modally;
            // unchecking clears VTO_sign if it was set.
            if(this.CheckEdit_VTO.IsChecked == true)
            {
                if(this.fDataSource.VTO_sign == false)
                {
                    DevideGoodsbyVTO window = new DevideGoodsbyVTO(this.fDataSource);
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ShowDialog();
                    // The box is first reset to false, and the last line then shows the VTO_sign
                    // the dialog left behind: if the dialog ends with VTO_sign true, the box goes
                    // false then true; if it closes without setting it, the box stays false.
                    this.CheckEdit_VTO.EditValue = false;
                }
            }
            else
            {
                if(this.CheckEdit_VTO.IsChecked == false)
                {
                    if(this.fDataSource.VTO_sign == true)
                    {
                        this.fDataSource.VTO_sign = false;
                    }
                }
            }

            // Runs in every branch, so the box always ends up showing the document's flag and not
            // merely the user's click.
            this.CheckEdit_VTO.EditValue = fDataSource.VTO_sign;
        }

        private void GTDMain_OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Hyperlink_SprCustomOpen_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
                // Dictionary 14 is opened with 570, the document date and "KZ" on the gA object;
                // any exception it throws is caught and discarded without a message.
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(14, 570, dt, "KZ").Exec(DataSource.gA);
            }
            catch
            {
            }
        }

        private void gA1_or_gA3_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Changes before the control is loaded are ignored, and so is every change after the
            // metric has been counted once.
            if (!this.IsLoaded || _numberOfTheGoodsDeclarationMetricSent) return;

            // Both numbers must be non-blank: filling gA1 while gA3 is empty counts nothing, and
            // filling gA3 later counts the metric and sets the latch.
            if (!string.IsNullOrWhiteSpace(gA1.Text) && !string.IsNullOrWhiteSpace(gA3.Text))
            {
                Services.Metrics.Inc("dtlist_goods_declaration_number_filled");
                _numberOfTheGoodsDeclarationMetricSent = true;
            }
        }

    }
}
