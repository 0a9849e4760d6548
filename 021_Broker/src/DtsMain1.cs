/*
 * Hosts the main sheet of a customs value declaration form in WPF. It binds the controls to a DTS1
 * object and opens editor layers over the form for the compound graphs. The DataSource setter is
 * the entry point: it drops the old event subscriptions and selector caches, then rebinds every
 * control and subscribes to the new object's PropertyChanged. Keyboard focus or link clicks on a
 * graph call the matching Open method, which places an editor through fLayerManager. In the new
 * format (parent resolution 2), graphs 4 to 6 use a document selector instead, fed from per-graph
 * caches of documents taken from the parent declaration's goods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using Broker.DTS;

namespace Broker
{
    public partial class DTSMain1 : UserControl
    {
        /// <summary>
        /// Suffix given to every HLTextBox as its AddedText in DoLink.
        /// </summary>
        private const string ADDED_TEXT = " см. доп. №00 на 00 л.";
        private const string templateMain = "ДТС основной лист";

        /// <summary>
        /// Must be assigned from outside before any focus handler or Open method runs, since each
        /// of them dereferences it without a null check.
        /// </summary>
        public LayerManager fLayerManager;
        private DTS1 fData;
        /// <summary>
        /// Remembers exactly which objects were subscribed, so UnsubscribeDataSourceEvents detaches
        /// from those same instances even after fData or its G6 is replaced.
        /// </summary>
        private DTS1 _subscribedDts;
        private G44 _subscribedG6;
        public MainWindow MainWindow { get; set; }
        /// <summary>
        /// Re-evaluated on every read rather than stored, so it follows the current parent
        /// declaration's Resolution.
        /// </summary>
        private bool IsNewDtsFormat
        {
            get { return IsNewDtsFormatForResolution(ParentDtResolution); }
        }
        /// <summary>
        /// Working document list per graph key ("G4", "G5", "G6") that is handed to the selector;
        /// rebuilt on each open and replaced after every applied selection.
        /// </summary>
        private readonly Dictionary<string, List<G44_Data>> _documentSelectorSourceCache =
            new Dictionary<string, List<G44_Data>>(StringComparer.Ordinal);
        /// <summary>
        /// Starting list per graph key, built once from the parent's goods and later overwritten by
        /// applied selections; the working list is derived from it only when no working list exists
        /// yet.
        /// </summary>
        private readonly Dictionary<string, List<G44_Data>> _documentSelectorBaseSourceCache =
            new Dictionary<string, List<G44_Data>>(StringComparer.Ordinal);

        /// <summary>
        /// Looks at the declaration linked through fdt first, then at MainObject if it is a GTD,
        /// and falls back to 1 when neither exists or data is null, so a DTS with no parent is
        /// treated as the old format.
        /// </summary>
        public static int ResolveParentResolution(DTS1 data)
        {
            if (data?.fdt != null)
            {
                return data.fdt.Resolution;
            }

            BrokerDataClasses.GTD parentGtd = data?.MainObject as BrokerDataClasses.GTD;
            if (parentGtd != null)
            {
                return parentGtd.Resolution;
            }

            return 1;
        }

        /// <summary>
        /// Only a resolution of exactly 2 counts as the new format; 1, 0 or any other value selects
        /// the old editors.
        /// </summary>
        public static bool IsNewDtsFormatForResolution(int resolution)
        {
            return resolution == 2;
        }

        /// <summary>
        /// Tries the same two parent lookups as ResolveParentResolution through ResolveParentGtd;
        /// when no parent is found the fallback call also returns 1, including when fData is null.
        /// </summary>
        private int ParentDtResolution
        {
            get
            {
                BrokerDataClasses.GTD parentGtd = ResolveParentGtd();
                if (parentGtd != null)
                {
                    return parentGtd.Resolution;
                }

                return ResolveParentResolution(fData);
            }
        }

        /// <summary>
        /// Lookup order matches ResolveParentResolution: fdt wins over MainObject, and null means
        /// the selector cannot be used.
        /// </summary>
        private BrokerDataClasses.GTD ResolveParentGtd()
        {
            if (fData?.fdt != null)
            {
                return fData.fdt;
            }

            BrokerDataClasses.GTD directParent = fData?.MainObject as BrokerDataClasses.GTD;
            if (directParent != null)
            {
                return directParent;
            }

            return null;
        }

        /// <summary>
        /// Assigning this property is what connects the form to a DTS1; until then the controls
        /// have no bindings.
        /// </summary>
        public DTS1 DataSource
        {
            set
            {
                // Assigning the same instance again is ignored, so subscriptions are not doubled
                // and the caches built for it survive.
                if (fData == value)
                {
                    return;
                }

                // Unsubscribing must happen before fData changes, because the old handlers read
                // fData and would otherwise react to the wrong object.
                UnsubscribeDataSourceEvents();
                fData = value;
                // The caches are keyed only by graph name, not by document, so they are emptied to
                // keep the previous DTS's documents out of the new one's selector.
                _documentSelectorSourceCache.Clear();
                _documentSelectorBaseSourceCache.Clear();
                if (fData != null)
                {
                    DoLink(fData);
                    SubscribeDataSourceEvents(fData);

                    // The 7b and 7v radio pairs are usable only while G7a is set;
                    // DTS1_PropertyChanged keeps this in sync afterwards.
                    r7b_no.IsEnabled = fData.G7a;
                    r7b_yes.IsEnabled = fData.G7a;
                    r7v_no.IsEnabled = fData.G7a;
                    r7v_yes.IsEnabled = fData.G7a;
                    g7v.IsEnabled = fData.G7v;
                    UpdateDisable(g7v);
                    // Only the "no" buttons are set here because the "yes" buttons are two-way
                    // bound to G7b and G7v in DoLink.
                    r7b_no.IsChecked = !fData.G7b;
                    r7v_no.IsChecked = !fData.G7v;
                }
            }
            get { return fData; }
        }

        /// <summary>
        /// Runs for every property change on the DTS1, since it was registered with an empty
        /// property name; the enable rules are applied only for G7a and G7v, but both radio pairs
        /// are re-synced on every change.
        /// </summary>
        private void DTS1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "G7a")
            {
                r7b_no.IsEnabled = fData.G7a;
                r7b_yes.IsEnabled = fData.G7a;
                r7v_no.IsEnabled = fData.G7a;
                r7v_yes.IsEnabled = fData.G7a;
            }
            else if (e.PropertyName == "G7v")
            {
                g7v.IsEnabled = fData.G7v;
                UpdateDisable(g7v);
            }

            // The "no" buttons have no binding, so they are set explicitly as the negation of the
            // flag each time.
            r7b_no.IsChecked = !fData.G7b;
            r7b_yes.IsChecked = fData.G7b;

            r7v_no.IsChecked = !fData.G7v;
            r7v_yes.IsChecked = fData.G7v;
        }

        private void SetStyle(FrameworkElement el, string styleName)
        {
            el.Style = (Style)this.FindResource(styleName);
        }

        /// <summary>
        /// Swaps the style to show the enabled state; FindResource throws if either style name is
        /// missing from the resources in scope.
        /// </summary>
        private void UpdateDisable(FrameworkElement el)
        {
            if (el.IsEnabled)
                SetStyle(el, "GTDTextEdit");
            else
                SetStyle(el, "GTDHLEditDisable");
        }


        public DTSMain1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets up all bindings between the controls and the given DTS1, replacing any binding from
        /// an earlier source because SetBinding overwrites the existing one on each property.
        /// </summary>
        protected void DoLink(DTS1 data)
        {
            // One print template object is shared by every HLTextBox on this sheet.
            RepoLibrary.PrintTemplate template = AppData.Report.GetTemplate(7);

            // The three mark fields (TO, Date, Num) edit data.Marks directly through two-way
            // bindings.
            Binding b = new Binding("TO");
            b.Source = data.Marks;
            b.Mode = BindingMode.TwoWay;
            gA1.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("Date");
            b.Source = data.Marks;
            b.Mode = BindingMode.TwoWay;
            gA2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("Num");
            b.Source = data.Marks;
            b.Mode = BindingMode.TwoWay;
            gA3.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            //G1
            b = new Binding("StringValue");
            // Graphs 1, 2a, 2b and 3 are bound one-way: the text box only shows StringValue, and
            // editing goes through the layers opened by Open1, Open2a, Open2b and Open3.
            b.Source = data.G1;
            b.Mode = BindingMode.OneWay;
            g1_1.PrintTemplate = template;
            g1_1.ComponentName = "G1";
            g1_1.AddedText = ADDED_TEXT;
            g1_1.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

            b = new Binding("BINCommon");
            b.Source = data.G1;
            b.Mode = BindingMode.OneWay;
            g1_2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("ITNCommon");
            b.Source = data.G1;
            b.Mode = BindingMode.OneWay;
            g1_3.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            //G2a
            b = new Binding("StringValue");
            b.Source = data.G2a;
            b.Mode = BindingMode.OneWay;
            g2a_1.PrintTemplate = template;
            g2a_1.ComponentName = "G2a";
            g2a_1.AddedText = ADDED_TEXT;
            g2a_1.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

            b = new Binding("BINCommon");
            b.Source = data.G2a;
            b.Mode = BindingMode.OneWay;
            g2a_2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("ITNCommon");
            b.Source = data.G2a;
            b.Mode = BindingMode.OneWay;
            g2a_3.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            //G2b
            b = new Binding("StringValue");
            b.Source = data.G2b;
            b.Mode = BindingMode.OneWay;
            g2b_1.PrintTemplate = template;
            g2b_1.ComponentName = "G2b";
            g2b_1.AddedText = ADDED_TEXT;
            g2b_1.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

            b = new Binding("BINCommon");
            b.Source = data.G2b;
            b.Mode = BindingMode.OneWay;
            g2b_2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            b = new Binding("ITNCommon");
            b.Source = data.G2b;
            b.Mode = BindingMode.OneWay;
            g2b_3.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            //G3
            b = new Binding("StringValue");
            b.Source = data.G3;
            b.Mode = BindingMode.OneWay;
            g3.PrintTemplate = template;
            g3.ComponentName = "G3";
            g3.AddedText = ADDED_TEXT;
            g3.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

            //G4
            b = new Binding("StringValue");
            // Graphs 4, 5, 6, 7v text and 10b are bound two-way, so typing in the text box writes
            // StringValue back to the source object.
            b.Source = data.G4;
            b.Mode = BindingMode.TwoWay;
            g4.PrintTemplate = template;
            g4.ComponentName = "G4";
            g4.AddedText = ADDED_TEXT;
            g4.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

            //G5
            b = new Binding("StringValue");
            b.Source = data.G5;
            b.Mode = BindingMode.TwoWay;
            g5.PrintTemplate = template;
            g5.ComponentName = "G5";
            g5.AddedText = ADDED_TEXT;
            g5.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

            //G6
            b = new Binding("StringValue");
            b.Source = data.G6;
            b.Mode = BindingMode.TwoWay;
            g6.PrintTemplate = template;
            g6.ComponentName = "G6";
            g6.AddedText = ADDED_TEXT;
            g6.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

            //G7a
            b = new Binding("G7a");
            // Each flag from G7a to G9v drives only the "yes" check box two-way; the G7b and G7v
            // "no" partners are kept in step by code in the DataSource setter and
            // DTS1_PropertyChanged.
            b.Source = data;
            b.Mode = BindingMode.TwoWay;
            r7a_yes.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, b);

            //G7b
            b = new Binding("G7b");
            b.Source = data;
            b.Mode = BindingMode.TwoWay;
            r7b_yes.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, b);

            //G7v
            b = new Binding("G7v");
            b.Source = data;
            b.Mode = BindingMode.TwoWay;
            r7v_yes.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, b);

            //G7v_str
            b = new Binding("G7v_str");
            b.Source = data;
            b.Mode = BindingMode.TwoWay;
            g7v.PrintTemplate = template;
            g7v.ComponentName = "G7v";
            g7v.AddedText = ADDED_TEXT;
            g7v.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

            //G8a
            b = new Binding("G8a");
            b.Source = data;
            b.Mode = BindingMode.TwoWay;
            r8a_yes.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, b);

            //G8b
            b = new Binding("G8b");
            b.Source = data;
            b.Mode = BindingMode.TwoWay;
            r8b_yes.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, b);

            //G9a
            b = new Binding("G9a");
            b.Source = data;
            b.Mode = BindingMode.TwoWay;
            r9a_yes.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, b);

            //G9b
            b = new Binding("G9b");
            b.Source = data;
            b.Mode = BindingMode.TwoWay;
            r9b_yes.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, b);

            //G9v
            b = new Binding("G9v");
            b.Source = data;
            b.Mode = BindingMode.TwoWay;
            r9v_yes.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, b);

            //G10a
            b = new Binding("G10a");
            // G10a is display-only, bound one-way to the DTS1 itself.
            b.Source = data;
            b.Mode = BindingMode.OneWay;
            g10a.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            //G10b
            b = new Binding("StringValue");
            b.Source = data.G10b;
            b.Mode = BindingMode.TwoWay;
            g10b.PrintTemplate = template;
            g10b.ComponentName = "G10b";
            g10b.AddedText = ADDED_TEXT;
            g10b.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

        }

        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Uses PropertyChangedEventManager, the WPF weak event pattern, so the subscription alone
        /// does not keep this control alive; an empty property name means every property change is
        /// delivered.
        /// </summary>
        private void SubscribeDataSourceEvents(DTS1 data)
        {
            if (data == null)
            {
                return;
            }

            _subscribedDts = data;
            PropertyChangedEventManager.AddHandler(_subscribedDts, DTS1_PropertyChanged, string.Empty);

            // G6 is captured at subscribe time; if data.G6 is later replaced, the handler stays on
            // the old instance until the next unsubscribe.
            _subscribedG6 = data.G6;
            if (_subscribedG6 != null)
            {
                PropertyChangedEventManager.AddHandler(_subscribedG6, data_PropertyChanged, string.Empty);
            }
        }

        /// <summary>
        /// Safe to call repeatedly: each reference is cleared after removal, so a second call does
        /// nothing.
        /// </summary>
        private void UnsubscribeDataSourceEvents()
        {
            if (_subscribedDts != null)
            {
                PropertyChangedEventManager.RemoveHandler(_subscribedDts, DTS1_PropertyChanged, string.Empty);
                _subscribedDts = null;
            }

            if (_subscribedG6 != null)
            {
                PropertyChangedEventManager.RemoveHandler(_subscribedG6, data_PropertyChanged, string.Empty);
                _subscribedG6 = null;
            }
        }

        /// <summary>
        /// The link click handler also calls this with null arguments; that works because only
        /// Keyboard.FocusedElement and fLayerManager are read, never sender or e.
        /// </summary>
        private void canvas1_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Nothing is opened while the layer manager reports DoBack.
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG1)
                {
                    Open1();
                    return;
                }

                // The cast assumes the focused element is a FrameworkElement; a different kind of
                // element would throw here.
                FrameworkElement focuseOwner = (FrameworkElement)Keyboard.FocusedElement;
                // The field counts as focused when either the text box itself or an element whose
                // DataContext is the text box has focus.
                if ((focuseOwner.DataContext == g1_1) || (focuseOwner == g1_1))
                {
                    // When the active layer is already an eG2DTS_ex, focus returning to the field
                    // does not stack a second editor.
                    if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG2DTS_ex))
                    {
                        Open1();
                    }
                    return;
                }
            }
        }

        private void canvas2a_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG2a)
                {
                    Open2a();
                    return;
                }

                FrameworkElement focuseOwner = (FrameworkElement)Keyboard.FocusedElement;
                if ((focuseOwner.DataContext == g2a_1) || (focuseOwner == g2a_1))
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG2DTS_ex))
                    {
                        Open2a();
                    }
                    return;

                }
            }
        }

        private void canvas2b_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG2b)
                {
                    Open2b();
                    return;
                }

                FrameworkElement focuseOwner = (FrameworkElement)Keyboard.FocusedElement;
                if ((focuseOwner.DataContext == g2b_1) || (focuseOwner == g2b_1))
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG2DTS_ex))
                    {
                        Open2b();
                    }
                    return;

                }
            }
        }

        /// <summary>
        /// Routes the link click through the focus handler, so the DoBack check and the
        /// active-layer test apply as they do for keyboard focus.
        /// </summary>
        private void linkG3_Click(object sender, RoutedEventArgs e)
        {
            canvas3_GotKeyboardFocus(null, null);
        }



        /// <summary>
        /// Needs MainWindow to have been assigned by the host.
        /// </summary>
        private void bGotoDopList_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.OpenDTS3();
        }

        /// <summary>
        /// Opens the party editor for graph 1 as a layer placed over the graph's canvas.
        /// </summary>
        private void Open1()
        {
            // Converts canvas1's top-left corner to screen coordinates and back into canvasOsn's
            // space, so the layer lands over the graph wherever the layout has put it.
            Point p = this.canvasOsn.PointFromScreen(this.canvas1.PointToScreen(new Point(0, 0)));
            Broker.GTD.eG2DTS_ex eg2 = new Broker.GTD.eG2DTS_ex();
            eg2.Title.Text = "1. Продавец";
            Binding b = new Binding("G1");
            b.Source = this.DataSource;
            b.Mode = BindingMode.TwoWay;
            // A two-way binding to DataSource.G1 rather than a direct assignment, so if the editor
            // replaces the object, the new value is written back to the DTS1.
            eg2.SetBinding(Broker.GTD.eG2DTS_ex.DataSourceProperty, b);
            // The layer is anchored to g1_1, the same text box that the focus handler compares
            // against.
            fLayerManager.AddLayer((int)p.X, (int)p.Y, eg2, g1_1);
            // Moves focus into the editor's default element once it is in the layer stack.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg2), eg2.DefaultElement);
        }

        private void Open2a()
        {
            Point p = this.canvasOsn.PointFromScreen(this.canvas2a.PointToScreen(new Point(0, 0)));
            Broker.GTD.eG2DTS_ex g2 = new Broker.GTD.eG2DTS_ex();
            g2.Title.Text = "2. (a) Покупатель";
            Binding b = new Binding("G2a");
            b.Source = this.DataSource;
            b.Mode = BindingMode.TwoWay;
            g2.SetBinding(Broker.GTD.eG2DTS_ex.DataSourceProperty, b);
            fLayerManager.AddLayer((int)p.X, (int)p.Y, g2, g2a_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(g2), g2.DefaultElement);
        }

        private void Open2b()
        {
            Broker.GTD.eG2DTS_ex g2 = new Broker.GTD.eG2DTS_ex();
            g2.Title.Text = "2. (б) Декларант";
            Binding b = new Binding("G2b");
            b.Source = this.DataSource;
            b.Mode = BindingMode.TwoWay;
            g2.SetBinding(Broker.GTD.eG2DTS_ex.DataSourceProperty, b);
            Point p = this.canvasOsn.PointFromScreen(this.canvas2b.PointToScreen(new Point(0, 0)));
            fLayerManager.AddLayer((int)p.X, (int)p.Y, g2, g2b_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(g2), g2.DefaultElement);
        }

        /// <summary>
        /// Unlike Open1 to Open2b, the position is fixed and the editor gets fData.G3 by direct
        /// assignment, with no binding.
        /// </summary>
        private void Open3()
        {
            Broker.GTD.eGoodsItemDeliveryTerms eg = new Broker.GTD.eGoodsItemDeliveryTerms();
            eg.Title.Text = "3. Условия поставки";
            eg.DataSource = this.fData.G3;
            fLayerManager.AddLayer(224, 159, eg, g3);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg), eg.eDeliveryTermsStringCode);
        }

        /// <summary>
        /// In the new format the document selector is tried first; the older eG44_ editor is used
        /// only when the selector declines, for example when no parent declaration exists.
        /// </summary>
        private void Open4()
        {
            // TryOpenDtsDocumentSelector also returns true when a selector is already open, so
            // neither a second selector nor the fallback editor appears.
            if (IsNewDtsFormat && TryOpenDtsDocumentSelector(fData.G4, "4. Номер и дата счета (счетов)", g4, 20, 198))
            {
                return;
            }

            Broker.GTD.eG44_ eg = new Broker.GTD.eG44_();
            eg.Title.Text = "4. Номер и дата счета (счетов)";
            eg.DataSource = fData.G4;
            fLayerManager.AddLayer(20, 198, eg, g4);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg), eg.ePresentedDocumentModeCode);
        }

        private void Open5()
        {
            if (IsNewDtsFormat && TryOpenDtsDocumentSelector(fData.G5, "5. Номер и дата контракта (контрактов)", g5, 20, 270))
            {
                return;
            }

            Broker.GTD.eG44_ eg = new Broker.GTD.eG44_();
            eg.Title.Text = "5. Номер и дата контракта (контрактов)";
            eg.DataSource = fData.G5;
            fLayerManager.AddLayer(20, 270, eg, g5);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg), eg.ePresentedDocumentModeCode);
        }

        private void Open6()
        {
            if (IsNewDtsFormat && TryOpenDtsDocumentSelector(fData.G6, "6.Номер и дата документа с принятыми ранее таможенными органами решений, применительно к графам 7-9", g6, 20, 345, true))
            {
                return;
            }

            Broker.GTD.eG44_ eg = new Broker.GTD.eG44_();
            eg.Title.Text = "6.Номер и дата документа с принятыми ранее таможенными органами решений, применительно к графам 7-9";
            eg.DataSource = fData.G6;
            fLayerManager.AddLayer(20, 345, eg, g6);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg), eg.ePresentedDocumentModeCode);
        }

        /// <summary>
        /// Returns false only when the old editor should be used instead, which happens when the
        /// format is not new or no parent declaration is found. Returns true when a selector was
        /// opened or one is already the active layer.
        /// </summary>
        private bool TryOpenDtsDocumentSelector(G44 targetGraph, string title, RepoLibrary.HLTextBox textBox, int x, int y, bool showAddPanel = false)
        {
            // Repeats the caller's format check, so the method is correct even when called without
            // it.
            if (!IsNewDtsFormat)
            {
                return false;
            }

            BrokerDataClasses.GTD parentGtd = ResolveParentGtd();
            if (parentGtd == null)
            {
                return false;
            }

            // Only one selector at a time: if one is already active, nothing is added, but true is
            // still returned so the caller does not fall back.
            if (fLayerManager.ActiveLayer is DTSDocumentSelectorWindow)
            {
                return true;
            }

            // G6 is recognised by reference, and for G6 preselection is turned off.
            bool isG6 = targetGraph == fData?.G6;
            List<G44_Data> sourceDocuments = GetOrCreateSelectorSource(targetGraph, parentGtd);
            // Preselection is on for G4 and G5 and off for G6, as ShouldPreselectExistingDocuments
            // returns the negation of isG6.
            bool preselectExistingDocuments = ShouldPreselectExistingDocuments(targetGraph, isG6);
            DTSDocumentSelectorWindow selector = new DTSDocumentSelectorWindow(
                parentGtd,
                targetGraph,
                title,
                isG6,
                sourceDocuments,
                preselectExistingDocuments);
            // Each time the user applies a selection, the displayed list becomes the new cached
            // source for this graph, so the next opening shows the same candidates.
            selector.SelectionApplied += () =>
            {
                UpdateSelectorSource(targetGraph, selector.GetDisplayedDocumentsSnapshot());
                // Forces the text box to read StringValue again from the graph at once; the
                // null-conditional skips this when the text box has no binding.
                BindingOperations.GetBindingExpression(textBox, RepoLibrary.HLTextBox.TextProperty)?.UpdateTarget();
            };
            // The selector layer is anchored to the graph's text box at the fixed position the
            // caller passed.
            fLayerManager.AddLayer(x, y, selector, textBox);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(selector), selector.DefaultElement);
            return true;
        }

        /// <summary>
        /// Returns a deduplicated, sorted list of candidate documents for one graph and stores it
        /// as that graph's working list. Any graph other than G4, G5 or G6 of the current fData
        /// gets a fresh empty list that is not cached.
        /// </summary>
        private List<G44_Data> GetOrCreateSelectorSource(G44 targetGraph, BrokerDataClasses.GTD parentGtd)
        {
            string cacheKey = GetSelectorGraphKey(targetGraph);
            if (string.IsNullOrEmpty(cacheKey))
            {
                return new List<G44_Data>();
            }

            List<G44_Data> cached;
            // A working list already exists: documents now in the graph are merged into it, so
            // entries added to the graph since the last opening also appear.
            if (_documentSelectorSourceCache.TryGetValue(cacheKey, out cached))
            {
                // The cached entries are added first, so when a key clashes the cached copy is
                // kept and the graph's own entry is dropped.
                Dictionary<string, G44_Data> refreshed = new Dictionary<string, G44_Data>(StringComparer.Ordinal);
                foreach (G44_Data document in cached)
                {
                    AddSelectorSourceDocument(refreshed, document);
                }

                if (targetGraph?.List != null)
                {
                    foreach (G44_Data document in targetGraph.List)
                    {
                        AddSelectorSourceDocument(refreshed, document);
                    }
                }

                // The refreshed list replaces the cache entry, so the returned instance is the one
                // stored from now on.
                List<G44_Data> refreshedSource = SortSelectorSource(refreshed);
                _documentSelectorSourceCache[cacheKey] = refreshedSource;
                return refreshedSource;
            }

            // First opening for this graph: the base list is built from the parent's goods only if
            // no base list exists yet, so the walk over all goods runs at most once per graph
            // until DataSource changes.
            List<G44_Data> baseCached;
            if (!_documentSelectorBaseSourceCache.TryGetValue(cacheKey, out baseCached))
            {
                baseCached = BuildInitialSelectorSource(parentGtd, targetGraph);
                _documentSelectorBaseSourceCache[cacheKey] = baseCached;
            }

            // Same merge as the refresh branch, but starting from the base list; base entries win
            // over graph entries with the same key.
            Dictionary<string, G44_Data> unique = new Dictionary<string, G44_Data>(StringComparer.Ordinal);
            foreach (G44_Data document in baseCached)
            {
                AddSelectorSourceDocument(unique, document);
            }

            if (targetGraph?.List != null)
            {
                foreach (G44_Data document in targetGraph.List)
                {
                    AddSelectorSourceDocument(unique, document);
                }
            }

            List<G44_Data> sourceDocuments = SortSelectorSource(unique);
            // Only the working cache is set here; the base cache keeps its earlier value.
            _documentSelectorSourceCache[cacheKey] = sourceDocuments;
            return sourceDocuments;
        }

        /// <summary>
        /// Called after the selector applies a selection. The documents shown in the selector, plus
        /// everything now in the graph, become both the working and the base list for this graph.
        /// </summary>
        private void UpdateSelectorSource(G44 targetGraph, IList<G44_Data> displayedDocuments)
        {
            string cacheKey = GetSelectorGraphKey(targetGraph);
            if (string.IsNullOrEmpty(cacheKey))
            {
                return;
            }

            // The displayed documents go in first, so on a key clash the selector's version is
            // kept over the graph's.
            Dictionary<string, G44_Data> unique = new Dictionary<string, G44_Data>(StringComparer.Ordinal);
            if (displayedDocuments != null)
            {
                foreach (G44_Data document in displayedDocuments)
                {
                    AddSelectorSourceDocument(unique, document);
                }
            }

            if (targetGraph?.List != null)
            {
                foreach (G44_Data document in targetGraph.List)
                {
                    AddSelectorSourceDocument(unique, document);
                }
            }

            List<G44_Data> updatedSource = SortSelectorSource(unique);
            // The same list instance is stored in both caches, so the base list no longer reflects
            // the goods-derived starting list.
            _documentSelectorSourceCache[cacheKey] = updatedSource;
            _documentSelectorBaseSourceCache[cacheKey] = updatedSource;
        }

        /// <summary>
        /// Gathers every g44 document from all goods of the parent declaration, skipping goods with
        /// no g44 list, and then adds the graph's own documents.
        /// </summary>
        private List<G44_Data> BuildInitialSelectorSource(BrokerDataClasses.GTD parentGtd, G44 targetGraph)
        {
            Dictionary<string, G44_Data> unique = new Dictionary<string, G44_Data>(StringComparer.Ordinal);
            if (parentGtd?.Goodys != null)
            {
                foreach (GTDGoody goody in parentGtd.Goodys)
                {
                    if (goody?.g44?.List == null)
                    {
                        continue;
                    }

                    foreach (G44_Data source in goody.g44.List)
                    {
                        AddSelectorSourceDocument(unique, source);
                    }
                }
            }

            if (targetGraph?.List != null)
            {
                foreach (G44_Data source in targetGraph.List)
                {
                    AddSelectorSourceDocument(unique, source);
                }
            }

            // Sorts by code, then number, then date, the same ordering as SortSelectorSource.
            return unique.Values
                .OrderBy(d => d.DocumentCode)
                .ThenBy(d => d.DocumentNum)
                .ThenBy(d => d.DocumentDate)
                .ToList();
        }

        /// <summary>
        /// Orders by DocumentCode, then DocumentNum, then DocumentDate; the strings use the default
        /// comparer, so the ordering is culture-sensitive.
        /// </summary>
        private static List<G44_Data> SortSelectorSource(IDictionary<string, G44_Data> unique)
        {
            return unique.Values
                .OrderBy(d => d.DocumentCode)
                .ThenBy(d => d.DocumentNum)
                .ThenBy(d => d.DocumentDate)
                .ToList();
        }

        /// <summary>
        /// Adds a new G44_Data built from source under its code|number|date key. Entries that are
        /// null or have a blank DocumentCode are skipped, and a key that is already present keeps
        /// its first entry.
        /// </summary>
        private void AddSelectorSourceDocument(IDictionary<string, G44_Data> unique, G44_Data source)
        {
            if (source == null || string.IsNullOrWhiteSpace(source.DocumentCode))
            {
                return;
            }

            // Two documents that differ only in time of day share a key, because the key uses only
            // the date part.
            string key = GetSelectorDocumentKey(source.DocumentCode, source.DocumentNum, source.DocumentDate);
            if (unique.ContainsKey(key))
            {
                return;
            }

            // The new G44_Data gets fData as its main object when there is one, otherwise the
            // source's own main object, so cached entries belong to the current DTS and not to the
            // goods item they came from.
            BrokerSaveObject mainObject = fData ?? (source.MainObject as BrokerSaveObject);
            G44_Data copy = mainObject != null ? new G44_Data(mainObject) : new G44_Data((source.MainObject as BrokerSaveObject));
            copy.Assign(source);
            unique[key] = copy;
        }

        /// <summary>
        /// The key joins code, number and date as yyyyMMdd with '|'; code 03011 and number 15 give
        /// "03011|15|" followed by eight date digits. A null code or number becomes an empty
        /// segment.
        /// </summary>
        private static string GetSelectorDocumentKey(string code, string number, DateTime date)
        {
            return string.Format("{0}|{1}|{2:yyyyMMdd}", code ?? string.Empty, number ?? string.Empty, date.Date);
        }

        /// <summary>
        /// Maps a graph to its cache key by reference against the current fData; any other object,
        /// or a null fData, gives null, and callers then skip caching.
        /// </summary>
        private string GetSelectorGraphKey(G44 targetGraph)
        {
            if (targetGraph == fData?.G4)
            {
                return "G4";
            }

            if (targetGraph == fData?.G5)
            {
                return "G5";
            }

            if (targetGraph == fData?.G6)
            {
                return "G6";
            }

            return null;
        }

        /// <summary>
        /// The result depends only on the flag: true when manual creation is not allowed (G4, G5)
        /// and false otherwise (G6).
        /// </summary>
        private bool ShouldPreselectExistingDocuments(G44 targetGraph, bool allowManualDocumentCreation)
        {
            if (!allowManualDocumentCreation)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the set of code|number|date keys for a document list, skipping null entries and
        /// entries with a blank code in the same way as AddSelectorSourceDocument; a null list
        /// gives an empty set.
        /// </summary>
        private static HashSet<string> GetSelectorDocumentKeys(IEnumerable<G44_Data> documents)
        {
            HashSet<string> keys = new HashSet<string>(StringComparer.Ordinal);
            if (documents == null)
            {
                return keys;
            }

            foreach (G44_Data document in documents)
            {
                if (document == null || string.IsNullOrWhiteSpace(document.DocumentCode))
                {
                    continue;
                }

                keys.Add(GetSelectorDocumentKey(document.DocumentCode, document.DocumentNum, document.DocumentDate));
            }

            return keys;
        }

        /// <summary>
        /// The G10b editor receives the graph through its constructor, together with the G5X.G54
        /// mode value.
        /// </summary>
        private void Open10b()
        {
            Broker.GTD.eG54 eg = new Broker.GTD.eG54(fData.G10b, Broker.GTD.G5X.G54);
            eg.Title.Text = "10(б) Место, дата, подпись, печать";
            // Places the layer 10 units right of and below canvas10b's Canvas.Left and Canvas.Top.
            fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas10b)+10, (int)Canvas.GetTop(this.canvas10b)+10, eg, g10b);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg), null);
        }

        private void link4_Click(object sender, RoutedEventArgs e)
        {
            Open4();
        }

        private void link5_Click(object sender, RoutedEventArgs e)
        {
            Open5();
        }

        private void link6_Click(object sender, RoutedEventArgs e)
        {
            Open6();
        }

        /// <summary>
        /// F2 opens dictionary 25 for the DTS's document date and runs it against fData.G3.
        /// </summary>
        private void canvas3_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                AppData.Dictionarys.GetDictionary(25, BrokerDataClasses.Service.GTDService.GetDocumentDate(fData)).Exec(fData.G3, null);
            }
        }

        /// <summary>
        /// Same pattern as canvas1_GotKeyboardFocus, except that the editor being checked for is
        /// eGoodsItemDeliveryTerms.
        /// </summary>
        private void canvas3_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG3)
                {
                    Open3();
                    return;
                }

                FrameworkElement focuseOwner = (FrameworkElement)Keyboard.FocusedElement;
                if ((focuseOwner.DataContext == g3) || (focuseOwner == g3))
                {
                    if (fLayerManager.ActiveLayer.GetType() !=  typeof(Broker.GTD.eGoodsItemDeliveryTerms))
                    {
                        Open3();
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// In the new format, focusing graphs 4 to 6 opens nothing; only link4, link5 and link6,
        /// which call Open4 to Open6 directly without the DoBack check, reach the document
        /// selector.
        /// </summary>
        private void canvas4_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Returns before the DoBack check, so the focus path is ignored completely in the new
            // format.
            if (IsNewDtsFormat)
            {
                return;
            }

            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link4)
                {
                    Open4();
                    return;
                }

                FrameworkElement focuseOwner = (FrameworkElement)Keyboard.FocusedElement;
                if ((focuseOwner.DataContext == g4) || (focuseOwner == g4))
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof (Broker.GTD.eG44_))
                    {
                        Open4();
                    }
                    return;
                }
            }
        }

        private void canvas5_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (IsNewDtsFormat)
            {
                return;
            }

            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link5)
                {
                    Open5();
                    return;
                }

                FrameworkElement focuseOwner = (FrameworkElement)Keyboard.FocusedElement;
                if ((focuseOwner.DataContext == g5) || (focuseOwner == g5))
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof (Broker.GTD.eG44_))
                    {
                        Open5();
                    }
                    return;
                }
            }
        }

        private void canvas6_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (IsNewDtsFormat)
            {
                return;
            }

            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link6)
                {
                    Open6();
                    return;
                }

                FrameworkElement focuseOwner = (FrameworkElement)Keyboard.FocusedElement;
                if ((focuseOwner.DataContext == g6) || (focuseOwner == g6))
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof (Broker.GTD.eG44_))
                    {
                        Open6();
                    }
                    return;
                }
            }
        }

        private void canvas10b_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link10b)
                {
                    Open10b();
                    return;
                }

                FrameworkElement focuseOwner = (FrameworkElement)Keyboard.FocusedElement;
                if ((focuseOwner.DataContext == g10b) || (focuseOwner == g10b))
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof (Broker.GTD.eG54))
                    {
                        Open10b();
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// The G1, G2a, G2b and 10b links reuse their focus handlers, so a click opens an editor
        /// only when the link itself or its field has keyboard focus.
        /// </summary>
        private void linkG1_Click(object sender, RoutedEventArgs e)
        {
            canvas1_GotKeyboardFocus(null, null);
        }

        private void linkG2a_Click(object sender, RoutedEventArgs e)
        {
            canvas2a_GotKeyboardFocus(null, null);
        }

        private void linkG2b_Click(object sender, RoutedEventArgs e)
        {
            canvas2b_GotKeyboardFocus(null, null);
        }

        private void link10b_Click(object sender, RoutedEventArgs e)
        {
            canvas10b_GotKeyboardFocus(null, null);
        }

        private void g6_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
