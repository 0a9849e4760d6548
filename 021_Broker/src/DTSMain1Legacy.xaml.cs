/*
 * Shows the main sheet of a DTS1 record as an editable form and keeps its controls in step with
 * that record. Setting DataSource runs DoLink, which binds each graph's box to the record. It then
 * subscribes to the record's change events, so enabled state, styles and the unbound "no" radio
 * buttons follow the G7a, G7b, G7v, G8b, G9a and G9b flags. Focusing a graph's canvas, or clicking
 * its link, opens a matching editor as a layer through fLayerManager, placed over that graph and
 * tied to the part of the record it edits. The owner must assign MainWindow and fLayerManager
 * before these handlers run.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Broker.GTD;

using BrokerDataClasses;
using RepoLibrary;
using BrokerDataClasses.DTS;
using BrokerDataClasses.Service;
using CommonControl;
using Sector.Core;
using DevExpress.Xpf.Editors;

namespace Broker
{
    /// <summary>
    /// Interaction logic for DTSMain1Legacy.xaml
    /// </summary>
    public partial class DTSMain1Legacy : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Suffix passed as AddedText to every HLTextBox set up in DoLink, so all graphs share the
        /// same added text.
        /// </summary>
        private const string ADDED_TEXT = " см. доп. №00 на 00 л.";

        public DTSMain1Legacy()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Owning window; in this class it is used only to open the additional sheet from
        /// bGotoDopList_Click.
        /// </summary>
        public MainWindow MainWindow { get; set; }
        /// <summary>
        /// Hosts the editor layers opened by the Open methods. Every focus handler reads its DoBack
        /// and ActiveLayer, so it must be set before the form can take keyboard focus.
        /// </summary>
        public LayerManager fLayerManager = null;

        /// <summary>
        /// Record currently shown; null until DataSource is first set, and read directly by Open3
        /// through Open10b and by the F2 handler.
        /// </summary>
        private DTS1 fData = null;
        private const string templateMain = "ДТС основной лист";
        public DTS1 DataSource
        {
            get { return fData; }
            set
            {
                // Assigning the same instance again returns early, so DoLink does not rebuild the
                // bindings and the change handler is not attached twice. A null value is stored
                // but leaves the controls as they were.
                if (fData == value) return;
                fData = value;
                if (fData != null)
                {
                    // Bindings are made before the handler is attached and before the flags are
                    // copied to the controls below, so the first state shown is the new record's.
                    DoLink(fData);
                    // From here on DTS1_PropertyChanged keeps enabled state and the 7b and 7v
                    // radio pairs in step with later edits.
                    fData.PropertyChanged += new PropertyChangedEventHandler(DTS1_PropertyChanged);
                    // Only the "yes" radio buttons are bound in DoLink; the "no" ones are set by
                    // hand as the inverse. Example: G7b false checks r7b_no.
                    r7b_no.IsChecked = !fData.G7b;
                    r7v_no.IsChecked = !fData.G7v;

                    // The 7b and 7v choices are usable only when G7a is true; both radios of each
                    // pair follow it.
                    r7b_no.IsEnabled = fData.G7a;
                    r7b_yes.IsEnabled = fData.G7a;

                    r7v_no.IsEnabled = fData.G7a;
                    r7v_yes.IsEnabled = fData.G7a;

                    // Each text field of graphs 7v, 8b, 9a and 9b is editable only when its own
                    // flag is true.
                    g7v.IsEnabled = fData.G7v;
                    g8b.IsEnabled = fData.G8b;
                    g9a.IsEnabled = fData.G9a;
                    g9b.IsEnabled = fData.G9b;

                    // Styles are applied after IsEnabled is set, because UpdateDisable picks the
                    // style from the current IsEnabled value.
                    UpdateDisable(g7v);
                    UpdateDisable(g8b);
                    UpdateDisable(g9a);
                    UpdateDisable(g9b);
                }
            }
        }

        /// <summary>
        /// Reacts to changes of the record's flags by enabling and restyling the matching controls,
        /// mirroring the setup in the DataSource setter. Any other property name falls through
        /// every branch, but the radio refresh at the end still runs.
        /// </summary>
        private void DTS1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Example: G7a turning false disables all four radios of 7b and 7v, while their
            // checked state is left to the refresh below.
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
            else if (e.PropertyName == "G8b")
            {
                g8b.IsEnabled = fData.G8b;
                UpdateDisable(g8b);
            }
            else if (e.PropertyName == "G9a")
            {
                g9a.IsEnabled = fData.G9a;
                UpdateDisable(g9a);
            }
            else if (e.PropertyName == "G9b")
            {
                g9b.IsEnabled = fData.G9b;
                UpdateDisable(g9b);
            }
            // Runs for every change notification whatever the property, so the hand-set "no"
            // radios and the bound "yes" radios of 7b and 7v are re-read from the current G7b and
            // G7v.
            r7b_no.IsChecked = !fData.G7b;
            r7b_yes.IsChecked = fData.G7b;

            r7v_no.IsChecked = !fData.G7v;
            r7v_yes.IsChecked = fData.G7v;
        }

        /// <summary>
        /// Looks the style up by key through FindResource, which throws if no resource with that
        /// key is found in the element's resources or the application's.
        /// </summary>
        private void SetStyle(FrameworkElement el, string styleName)
        {
            el.Style = (Style)FindResource(styleName);
        }
        /// <summary>
        /// Chooses between the normal and the disabled style from the element's current IsEnabled,
        /// so callers must set IsEnabled first.
        /// </summary>
        private void UpdateDisable(FrameworkElement el)
        {
            if (el.IsEnabled)
            {
                SetStyle(el, "GTDTextEdit");
            }
            else
            {
                SetStyle(el, "GTDHLEditDisable");
            }
        }

        /// <summary>
        /// Привязка данных к полям
        /// </summary>
        protected void DoLink(DTS1 data)
        {
            Binding b;
            // One print template, fetched by number, is shared by every HLTextBox below. Each box
            // also gets its graph name as ComponentName and the common added text.
            PrintTemplate template = AppData.Report.GetTemplate(7);

            // The marks fields gA1 to gA3 write back to data.Marks through two-way bindings.
            b = new Binding("TO") { Source = data.Marks, Mode = BindingMode.TwoWay };
            gA1.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("Date") { Source = data.Marks, Mode = BindingMode.TwoWay };
            gA2.SetBinding(DateEditor.EditValueProperty, b);

            b = new Binding("Num") { Source = data.Marks, Mode = BindingMode.TwoWay };
            gA3.SetBinding(TextEdit.EditValueProperty, b);

            // Graphs 1, 2a, 2b and 3 are bound one way, so the form only displays them. They are
            // edited through the layers opened by Open1, Open2a, Open2b and Open3.
            b = new Binding("StringValue") { Source = data.G1, Mode = BindingMode.OneWay };
            g1_1.PrintTemplate = template;
            g1_1.ComponentName = "G1";
            g1_1.AddedText = ADDED_TEXT;
            g1_1.SetBinding(HLTextBox.TextProperty, b);
            // The BIN and ITN boxes show further values of the same G1 object that feeds g1_1.
            b = new Binding("BINCommon") { Source = data.G1, Mode = BindingMode.OneWay };
            g1_2.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("ITNCommon") { Source = data.G1, Mode = BindingMode.OneWay };
            g1_3.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("StringValue") { Source = data.G2a, Mode = BindingMode.OneWay };
            g2a_1.PrintTemplate = template;
            g2a_1.ComponentName = "G2a";
            g2a_1.AddedText = ADDED_TEXT;
            g2a_1.SetBinding(HLTextBox.TextProperty, b);
            b = new Binding("BINCommon") { Source = data.G2a, Mode = BindingMode.OneWay };
            g2a_2.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("ITNCommon") { Source = data.G2a, Mode = BindingMode.OneWay };
            g2a_3.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("StringValue") { Source = data.G2b, Mode = BindingMode.OneWay };
            g2b_1.PrintTemplate = template;
            g2b_1.ComponentName = "G2b";
            g2b_1.AddedText = ADDED_TEXT;
            g2b_1.SetBinding(HLTextBox.TextProperty, b);
            b = new Binding("BINCommon") { Source = data.G2b, Mode = BindingMode.OneWay };
            g2b_2.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("ITNCommon") { Source = data.G2b, Mode = BindingMode.OneWay };
            g2b_3.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("StringValue") { Source = data.G3, Mode = BindingMode.OneWay };
            g3.PrintTemplate = template;
            g3.ComponentName = "G3";
            g3.AddedText = ADDED_TEXT;
            g3.SetBinding(HLTextBox.TextProperty, b);

            // Graphs 4, 5 and 6 bind two way, so text typed into the box also updates the record.
            b = new Binding("StringValue") { Source = data.G4, Mode = BindingMode.TwoWay };
            g4.PrintTemplate = template;
            g4.ComponentName = "G4";
            g4.AddedText = ADDED_TEXT;
            g4.SetBinding(HLTextBox.TextProperty, b);

            b = new Binding("StringValue") { Source = data.G5, Mode = BindingMode.TwoWay };
            g5.PrintTemplate = template;
            g5.ComponentName = "G5";
            g5.AddedText = ADDED_TEXT;
            g5.SetBinding(HLTextBox.TextProperty, b);
            
            b = new Binding("StringValue") { Source = data.G6, Mode = BindingMode.TwoWay};
            data.G6.PropertyChanged += new PropertyChangedEventHandler(data_PropertyChanged);
            g6.PrintTemplate = template;
            g6.ComponentName = "G6";
            g6.AddedText = ADDED_TEXT;
            g6.SetBinding(HLTextBox.TextProperty, b);
            
            //Graph 7
            b = new Binding("G7a") { Source = data, Mode = BindingMode.TwoWay };
            // Graphs 7, 8 and 9 bind their "yes" checks to flags on the record itself. Any
            // PropertyChanged the record raises for such a flag reaches DTS1_PropertyChanged,
            // which enables the matching text field.
            r7a_yes.SetBinding(CheckEdit.IsCheckedProperty, b);
            
            b = new Binding("G7b") { Source = data, Mode = BindingMode.TwoWay };
            r7b_yes.SetBinding(CheckEdit.IsCheckedProperty, b);
            
            b = new Binding("G7v") { Source = data, Mode = BindingMode.TwoWay };
            r7v_yes.SetBinding(CheckEdit.IsCheckedProperty, b);
            
            b = new Binding("G7v_str") { Source = data, Mode = BindingMode.TwoWay };
            g7v.PrintTemplate = template;
            g7v.ComponentName = "G7v";
            g7v.AddedText = ADDED_TEXT;
            g7v.SetBinding(HLTextBox.TextProperty, b);

            //Graph 8
            b = new Binding("G8a") { Source = data, Mode = BindingMode.TwoWay };
            r8a_yes.SetBinding(CheckEdit.IsCheckedProperty, b);
            
            b = new Binding("G8b") { Source = data, Mode = BindingMode.TwoWay };
            r8b_yes.SetBinding(CheckEdit.IsCheckedProperty, b);
            
            b = new Binding("G8b_str") { Source = data, Mode = BindingMode.TwoWay };
            g8b.PrintTemplate = template;
            g8b.ComponentName = "G8b";
            g8b.AddedText = ADDED_TEXT;
            g8b.SetBinding(HLTextBox.TextProperty, b);

            //Graph 9
            b = new Binding("G9a") { Source = data, Mode = BindingMode.TwoWay };
            r9a_yes.SetBinding(CheckEdit.IsCheckedProperty, b);
            
            b = new Binding("G9a_str") { Source = data, Mode = BindingMode.TwoWay };
            g9a.PrintTemplate = template;
            g9a.ComponentName = "G9a";
            g9a.AddedText = ADDED_TEXT;
            g9a.SetBinding(HLTextBox.TextProperty, b);
            
            b = new Binding("G9b") { Source = data, Mode = BindingMode.TwoWay };
            r9b_yes.SetBinding(CheckEdit.IsCheckedProperty, b);
            
            b = new Binding("G9b_str") { Source = data, Mode = BindingMode.TwoWay };
            g9b.PrintTemplate = template;
            g9b.ComponentName = "G9b";
            g9b.AddedText = ADDED_TEXT;
            g9b.SetBinding(HLTextBox.TextProperty, b);

            //Graph 10
            b = new Binding("G10a") { Source = data, Mode = BindingMode.OneWay };
            // G10a is display only, while G10b is bound two way here and can also be edited in the
            // layer opened by Open10b.
            g10a.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("StringValue"){ Source = data.G10b, Mode = BindingMode.TwoWay };
            g10b.PrintTemplate = template;
            g10b.ComponentName = "G10b";
            g10b.AddedText = ADDED_TEXT;
            g10b.SetBinding(HLTextBox.TextProperty, b);

        }

        void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the graph 1 editor when focus lands on linkG1, on g1_1, or on an element whose
        /// DataContext is g1_1. The ActiveLayer type check blocks a new layer while any eG2DTS_ex
        /// is active, including one opened for graph 2a or 2b. DoBack blocks opening altogether.
        /// </summary>
        private void canvas1_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG1)
                {
                    Open1();
                }
                else
                {
                    // The handler ignores its arguments and reads Keyboard.FocusedElement, which
                    // is why the link click handlers can call it with null.
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe.DataContext == g1_1 || fe == g1_1)
                        if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG2DTS_ex))
                        {
                            Open1();
                        }
                }
            }
        }
        /// <summary>
        /// Same decision as canvas1_GotKeyboardFocus, for graph 2a and its link linkG2a.
        /// </summary>
        private void canvas2a_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG2a)
                {
                    Open2a();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe.DataContext == g2a_1 || fe == g2a_1)
                        if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG2DTS_ex))
                        {
                            Open2a();
                        }
                }
            }
        }
        /// <summary>
        /// Same decision as canvas1_GotKeyboardFocus, for graph 2b and its link linkG2b.
        /// </summary>
        private void canvas2b_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG2b)
                {
                    Open2b();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe.DataContext == g2b_1 || fe == g2b_1)
                        if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG2DTS_ex))
                        {
                            Open2b();
                        }
                }
            }
        }

        /// <summary>
        /// Opens the editor only if the link holds keyboard focus at that moment, because
        /// canvas3_GotKeyboardFocus decides from Keyboard.FocusedElement.
        /// </summary>
        private void linkG3_Click(object sender, RoutedEventArgs e)
        {
            canvas3_GotKeyboardFocus(null, null);
        }
        /// <summary>
        /// Opens the additional sheet through the owning window.
        /// </summary>
        private void bGotoDopList_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.OpenDTS3();
        }

        /// <summary>
        /// Builds an eG2DTS_ex for the seller, bound two way by the path G1 on the current record,
        /// so replacing the record's G1 reaches the editor. The canvas1 origin is mapped to screen
        /// coordinates and back into canvasOsn coordinates, so the layer lands at canvas1's
        /// position within canvasOsn. g1_1 is passed to AddLayer with the editor, and focus then
        /// goes to the editor's DefaultElement in its own focus scope.
        /// </summary>
        private void Open1()
        {
            Point p = canvasOsn.PointFromScreen(canvas1.PointToScreen(new Point(0, 0)));
            eG2DTS_ex e = new eG2DTS_ex();
            e.Title.Text = "1. Продавец";
            Binding b = new Binding("G1") { Source = this.DataSource, Mode = BindingMode.TwoWay };
            e.SetBinding(eG2DTS_ex.DataSourceProperty, b);
            fLayerManager.AddLayer((int)p.X, (int)p.Y, e, g1_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.DefaultElement);

        }
        /// <summary>
        /// Same as Open1, for the buyer in graph 2a, placed over canvas2a.
        /// </summary>
        private void Open2a()
        {
            Point p = canvasOsn.PointFromScreen(canvas2a.PointToScreen(new Point(0, 0)));
            eG2DTS_ex e = new eG2DTS_ex();
            e.Title.Text = "2. (a) Покупатель";
            Binding b = new Binding("G2a") { Source = this.DataSource, Mode = BindingMode.TwoWay };
            e.SetBinding(eG2DTS_ex.DataSourceProperty, b);
            fLayerManager.AddLayer((int)p.X, (int)p.Y, e, g2a_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.DefaultElement);

        }
        /// <summary>
        /// Same as Open1, for the declarant in graph 2b, placed over canvas2b.
        /// </summary>
        private void Open2b()
        {
            eG2DTS_ex e = new eG2DTS_ex();
            e.Title.Text = "2. (б) Декларант";
            Binding b = new Binding("G2b") { Source = this.DataSource, Mode = BindingMode.TwoWay };
            e.SetBinding(eG2DTS_ex.DataSourceProperty, b);
            Point p = canvasOsn.PointFromScreen(canvas2b.PointToScreen(new Point(0, 0)));
            fLayerManager.AddLayer((int)p.X, (int)p.Y, e, g2b_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.DefaultElement);

        }
        /// <summary>
        /// Unlike Open1, the editor receives fData.G3 directly rather than through a binding, so it
        /// keeps that instance even if the record's G3 is replaced while it is open. It opens at
        /// fixed coordinates instead of ones computed from a canvas, and focus starts on the
        /// delivery terms code field.
        /// </summary>
        private void Open3()
        {
            eGoodsItemDeliveryTerms e = new eGoodsItemDeliveryTerms();
            e.Title.Text = "3. Условия поставки";
            e.DataSource = this.fData.G3;
            fLayerManager.AddLayer(224, 159, e, g3);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.eDeliveryTermsStringCode);

        }
        /// <summary>
        /// Opens an eG44_ at fixed coordinates on graph 4's data, with focus on the document mode
        /// code field. Open5 and Open6 reuse the same editor type for graphs 5 and 6.
        /// </summary>
        private void Open4()
        {
            eG44_ e = new eG44_();
            e.Title.Text = "4. Номер и дата счета (счетов)";
            e.DataSource = this.fData.G4;
            fLayerManager.AddLayer(20, 198, e, g4);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.ePresentedDocumentModeCode);

        }
        /// <summary>
        /// Same as Open4, for graph 5 at its own fixed position.
        /// </summary>
        private void Open5()
        {
            eG44_ e = new eG44_();
            e.Title.Text = "5. Номер и дата контракта (контрактов)";
            e.DataSource = this.fData.G5;
            fLayerManager.AddLayer(20, 270, e, g5);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.ePresentedDocumentModeCode);

        }
        /// <summary>
        /// Same as Open4, for graph 6 at its own fixed position.
        /// </summary>
        private void Open6()
        {
            eG44_ e = new eG44_();
            e.Title.Text = "6.Номер и дата документа с принятыми ранее таможенными органами решений, применительно к графам 7-9";
            e.DataSource = this.fData.G6;
            fLayerManager.AddLayer(20, 345, e, g6);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.ePresentedDocumentModeCode);

        }
        /// <summary>
        /// Places the editor 10 units right of and below canvas10b's Canvas.Left and Canvas.Top;
        /// for example, Left 300 and Top 500 give a layer at (310, 510). G10b and G5X.G54 go to the
        /// constructor, and focus in the editor's scope is cleared rather than set to a field.
        /// </summary>
        private void Open10b()
        {
            eG54 e = new eG54(this.fData.G10b, G5X.G54);
            e.Title.Text = "10(б) Место, дата, подпись, печать";
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas10b) + 10, (int)Canvas.GetTop(canvas10b) + 10, e, g10b);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), null);

        }

        /// <summary>
        /// Link clicks for graphs 4 to 6 reuse the focus handlers, so they open the editor only if
        /// the link holds keyboard focus.
        /// </summary>
        private void link4_Click(object sender, RoutedEventArgs e)
        {
            canvas4_GotKeyboardFocus(null, null);
        }
        private void link5_Click(object sender, RoutedEventArgs e)
        {
            canvas5_GotKeyboardFocus(null, null);
        }
        private void link6_Click(object sender, RoutedEventArgs e)
        {
            canvas6_GotKeyboardFocus(null, null);
        }
        /// <summary>
        /// F2 runs dictionary 25, built with the document date from GTDService, against fData.G3
        /// without opening the editor. Handled is left false even for F2, so the key goes on to
        /// later handlers.
        /// </summary>
        private void canvas3_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                AppData.Dictionarys.GetDictionary(25, new object[] { GTDService.GetDocumentDate(fData) })
                    .Exec(fData.G3, null);
                
            }
        }

        /// <summary>
        /// Same decision as canvas1_GotKeyboardFocus for graph 3, with eGoodsItemDeliveryTerms as
        /// the layer type that blocks reopening.
        /// </summary>
        private void canvas3_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG3)
                {
                    Open3();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe.DataContext == g3 || fe == g3)
                        if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eGoodsItemDeliveryTerms))
                        {
                            Open3();
                        }
                }
            }
        }
        /// <summary>
        /// Graphs 4, 5 and 6 share eG44_ as the blocking type. While any of their editors is the
        /// active layer, focusing another of these graphs does not open a new one.
        /// </summary>
        private void canvas4_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link4)
                {
                    Open4();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe.DataContext == g4 || fe == g4)
                        if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG44_))
                        {
                            Open4();
                        }
                }
            }
        }
        private void canvas5_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link5)
                {
                    Open5();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe.DataContext == g5 || fe == g5)
                        if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG44_))
                        {
                            Open5();
                        }
                }
            }
        }
        private void canvas6_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link6)
                {
                    Open6();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe.DataContext == g6 || fe == g6)
                        if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG44_))
                        {
                            Open6();
                        }
                }
            }
        }
        /// <summary>
        /// For graph 10b, eG54 is the layer type that blocks reopening.
        /// </summary>
        private void canvas10b_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if(Keyboard.FocusedElement == link10b)
                {
                    Open10b();
                }
                else
                {                
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe.DataContext == g10b || fe == g10b)
                        if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG54))
                        {
                            Open10b();
                        }
                }
            }
        }

        /// <summary>
        /// The graph 1, 2a, 2b and 10b link clicks work like the other links: the editor opens only
        /// when the link has keyboard focus.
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
