/*
 * Edits one goods entry (a GTDGoody) of a GTD or PGC document. Assigning DataSource drives
 * everything: the change callback detaches handlers from the previous entry, attaches them to the
 * new entry and its owning GTD, and binds each field control in code to the entry's sub-objects.
 * Property-change handlers then keep the strikethrough styling, the TNVED instructions button and
 * the raw-material cost dialog in step with the data. Links, F2 and focus on some fields open
 * dictionary windows, picked by the document date, or detail editors that LayerManager stacks as
 * layers over this control, so LayerManager must be set before any of those actions.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

using ClosedXML.Excel;
using Broker.GTD;
using Broker.SprDlg;
using BrokerDataClasses;
using CommonControl;
using RepoLibrary;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using DevExpress.Xpf.Editors;
using System.ComponentModel;
using System.Data;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using CommonLib;
using CommonControl;
using System.Globalization;
using BaseDict;
using ClosedXML.Excel;
using RepoLibrary;
using Sector.Core;

namespace Broker.PGC
{
    /// <summary>
    /// Interaction logic for eGoods.xaml
    /// </summary>
    public partial class eGoods : UserControl
    {
        /// <summary>
        /// Registered with no default value, so the callback below runs only on explicit
        /// assignments, and it rejects null and any type other than GTDGoody.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource",
            typeof(GTDGoody),
            typeof(eGoods),
            new PropertyMetadata(DataSourceChnaged));
        /// <summary>
        /// Supplied by the hosting form; it places the detail editors as layers, and its DoBack
        /// flag stops focus-triggered openings.
        /// </summary>
        protected LayerManager fLayerManager;
        private bool lockFocusG33_3;

        public LayerManager LayerManager
        {
            get
            {
                return fLayerManager;
            }
            set
            {
                fLayerManager = value;
            }
        }

        public eGoods()
        {
            InitializeComponent();
            // Only the two numeric quantity fields get the custom paste, so the pasted text is
            // parsed and rounded instead of being inserted as raw characters.
            System.Windows.DataObject.AddPastingHandler(g42, OnPaste);
            System.Windows.DataObject.AddPastingHandler(g45, OnPaste);
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            //проверка для того чтобы не нарушить вставку для doubleedit.EditMask="d2"

            if (sender is NumericEdit)
            {
                // Whatever happens inside, the default paste is cancelled at the end. A value the
                // parser rejects is dropped silently, and an exception only shows a message.
                try
                {
                    string pasteText = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
                    if (pasteText != null)
                    {
                        decimal dec;
                        // NumberStyles.Any with the invariant culture accepts '.' as the decimal
                        // point and ',' as a group separator, so "1,234.5" becomes 1234.5 before
                        // rounding.
                        if (Decimal.TryParse(pasteText, NumberStyles.Any, CultureInfo.InvariantCulture, out dec))
                            ((NumericEdit)sender).EditValue = RoundUtils.Round(dec,RoundMode.Round2);
                    }
                    else
                    {
                        // Clipboard content that is not Unicode text is refused outright.
                        e.CancelCommand();
                        return;
                    }
                }
                catch (Exception )
                {
                    MessageBox.Show("Не удается правильно вставить текст из буфера обмена.");
                }

                e.CancelCommand();
            }
        }

        /// <summary>
        /// Undoes every subscription that DataSourceChnaged makes, so a control that is given a new
        /// entry stops reacting to the old entry, its g37 and its GTD.
        /// </summary>
        private void ClearRefEvent(GTDGoody data, eGoods c)
        {
            data.g37.PropertyChanged -= c.g37_PropertyChanged;
            data.PropertyChanged -= c.data_PropertyChanged;
            data.PropertyChanged -= c.G42_PropertyChanged;
            BrokerDataClasses.GTD g = data.MainObject as BrokerDataClasses.GTD;
            if (g != null)
                g.PropertyChanged -= c.gtd_PropertyChanged;

        }

        private void EGoods_OnUnloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The callback runs after the new value is stored, so DataSource already returns the new
        /// entry inside the handlers called at the end.
        /// </summary>
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eGoods.DataSource не может быть null.");
            if (e.NewValue is GTDGoody)
            {
                eGoods g = (eGoods)sender;
                GTDGoody data = (GTDGoody)e.NewValue;
                // Handlers are removed from the old entry before the new ones are attached.
                // Otherwise both entries would keep driving this control.
                if (e.OldValue != null)
                    g.ClearRefEvent((GTDGoody) e.OldValue, g);
                // Removing before adding keeps a single subscription even if this entry was
                // already wired to this control.
                data.PropertyChanged -= g.data_PropertyChanged;
                data.PropertyChanged += g.data_PropertyChanged;
                data.g37.PropertyChanged -= g.g37_PropertyChanged;
                data.g37.PropertyChanged += g.g37_PropertyChanged;
                Binding b;
                // The same print template is shared by the g31 and g44 text boxes. Each one
                // selects its own part of it through ComponentName.
                PrintTemplate t = AppData.Report.GetTemplate(34);
                b = new Binding("StringValue");
                b.Source = data.g31;
                b.Mode = BindingMode.TwoWay;
                g.g31.PrintTemplate = t;
                g.g31.ComponentName = "t1g4";
                g.g31.AddedText = PrintPGC.AddedText;
                g.g31.SetBinding(HLTextBox.TextProperty, b);
                // The goods number is computed by the entry, so the binding is OneWay and the
                // field only displays it.
                b = new Binding("GoodyNum");
                b.Source = data;
                b.Mode = BindingMode.OneWay;
                g.g32.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
                b = new Binding("g32_2");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                g.g32_2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
                b = new Binding("g33");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                g.g33_1.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
                b = new Binding("Code");
                b.Source = data.g34;
                b.Mode = BindingMode.TwoWay;
                g.g34.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = data.g36.Duty;
                b.Mode = BindingMode.TwoWay;
                g.g36_Duty.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = data.g36.NDS;
                b.Mode = BindingMode.TwoWay;
                g.g36_NDS.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = data.g36.Excise;
                b.Mode = BindingMode.TwoWay;
                g.g36_Excis.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = data.g36.Tax;
                b.Mode = BindingMode.TwoWay;
                g.g36_Sbor.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("g38");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                g.g38.SetBinding(NumericEdit.EditValueProperty, b);

                b = new Binding("CountValue");
                b.Source = data.g41;
                b.Mode = BindingMode.TwoWay;
                g.g41_1.SetBinding(NumericEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = data.g41.Name;
                b.Mode = BindingMode.TwoWay;
                g.g41_2.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Count");
                b.Source = data.g42;
                b.Mode = BindingMode.TwoWay;
                g.g42.SetBinding(NumericEdit.EditValueProperty, b);
                // The handler is called once by hand right after subscribing so the strikethrough
                // matches the current flag before any change is raised.
                data.PropertyChanged += g.G42_PropertyChanged;
                g.G42_PropertyChanged(null, new PropertyChangedEventArgs("g42GratisDelivery"));

                b = new Binding("StringValue");
                b.Source = data.g44;
                b.Mode = BindingMode.OneWay;
                g.g44.PrintTemplate = t;
                g.g44.ComponentName = "t1g13";
                g.g44.AddedText = PrintPGC.AddedText;
                g.g44.SetBinding(HLTextBox.TextProperty, b);

                b = new Binding("g45");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                g.g45.SetBinding(NumericEdit.EditValueProperty, b);

                // The previous g45 value and the G45a correction type are display-only here. G45a
                // is changed through linkTypeCorrect_Click.
                g.g45_pre.SetBinding(NumericEdit.EditValueProperty, new Binding("G45Prev")
                {
                    Source = data,
                    Mode = BindingMode.OneWay,
                });
                g.g45a.SetBinding(BaseEdit.EditValueProperty, new Binding("G45a")
                {
                    Source = data,
                    Mode = BindingMode.OneWay
                });


                g.G42_PropertyChanged(null, new PropertyChangedEventArgs("Is_g45_clear"));

                // Only a GTD owner is watched, because changes to its regime or calculation date
                // can change the TNVED instructions.
                if (data.MainObject is BrokerDataClasses.GTD)
                {
                    BrokerDataClasses.GTD gtd = (BrokerDataClasses.GTD) data.MainObject;
                    gtd.PropertyChanged -= g.gtd_PropertyChanged;
                    gtd.PropertyChanged += g.gtd_PropertyChanged;
                }

                g.UpdateTnvedInstructions(data);
                g.RefreshStateDopCode();
            }
            else
                throw new Exception("eGoods.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// The instructions depend on the owning document as well as on the goods code, so they are
        /// recomputed when either of these two properties changes.
        /// </summary>
        private void gtd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Regime" || e.PropertyName == "DateCalculate")
                UpdateTnvedInstructions(DataSource);
        }

        /// <summary>
        /// Instructions are computed from g31 only once the transition date for column 31 is on or
        /// before today. Before that date they are cleared. The button is shown only while the
        /// resulting text is non-empty.
        /// </summary>
        private void UpdateTnvedInstructions(GTDGoody data)
        {
            if (data!=null)
            if (AppData.Properties.TransitionPeriodProperty.TransitionPeriodDateSprG31.Date<=DateTime.Now.Date)
            {
                TnvedInstructions Instructions=new TnvedInstructions();

                data.g31.TnvedInstructions = Instructions.GetInstructions(data.g31);
            }
                
            else
            data.g31.TnvedInstructions = ""; 
            bTnvedInstructions.Visibility = string.IsNullOrEmpty(data.g31.TnvedInstructions) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Fires on changes inside g37. When the owning GTD has DontShowStoimSir set, the dialog is
        /// never offered.
        /// </summary>
        private void g37_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (DataSource.MainObject is BrokerDataClasses.GTD)
                if (((BrokerDataClasses.GTD)DataSource.MainObject).DontShowStoimSir)
                    return;
            // Only a change of G37_2 triggers the dialog: setting G37_2 to "21" while G37_1 is
            // already "40" opens it, but changing G37_1 afterwards does not.
            if (e.PropertyName == "G37_2")
                if (DataSource.g37.G37_2 == "21" && DataSource.g37.G37_1 == "40")
                {
                    // The dialog starts from the current StoimSyr value. Cancelling or closing it
                    // (result false or null) leaves g31 unchanged.
                    Broker.GTD.StoimSyrWindow dlg =
                        new StoimSyrWindow(DataSource.g31.StoimSyr) { Owner = LayerManager.Owner };
                    bool? result = dlg.ShowDialog();
                    if (result == true)
                        DataSource.g31.StoimSyr = dlg.StoimSyr;
                }
        }

        /// <summary>
        /// Shared by the data subscription and the manual calls from DataSourceChnaged; the sender
        /// is not used. Any flag value other than true removes the strikethrough.
        /// </summary>
        private void G42_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "g42GratisDelivery")
                g42.TextDecorations = DataSource.g42GratisDelivery == true ? TextDecorations.Strikethrough : null;


            if (e.PropertyName == "Is_g45_clear")
            {
                if (DataSource.Is_g45_clear == true)
                {
                    g45.TextDecorations = TextDecorations.Strikethrough;
                }
                else
                {
                    g45.TextDecorations = null;
                }
            }
        }

        /// <summary>
        /// Changes to g33, which holds the code chosen from the TNVED dictionary, invalidate the
        /// instructions computed for g31.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DopCodeExists")
                RefreshStateDopCode();
            if (e.PropertyName == "g33")
            {
                UpdateTnvedInstructions(DataSource);
            }
        }

        private void RefreshStateDopCode()
        {
        }

        /// <summary>
        /// CLR wrapper over DataSourceProperty; the getter returns null until an entry is assigned.
        /// </summary>
        public GTDGoody DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as GTDGoody;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises this control's own PropertyChanged event; Goodys_ListChanged uses it to report
        /// that GoodyCount changed.
        /// </summary>
        protected void DoPropertyChange(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            DoPropertyChange("GoodyCount");
        }

        /// <summary>
        /// Enter moves keyboard focus to the next element, like Tab, and is marked handled only
        /// when the source is a UIElement. F2 opens the editor or dictionary for the sending field.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FocusNavigationDirection focus = FocusNavigationDirection.Next;
                TraversalRequest request = new TraversalRequest(focus);
                // Gets the element with keyboard focus.
                UIElement elementWithFocus = e.OriginalSource as UIElement;

                // Change keyboard focus.
                if (elementWithFocus != null)
                {
                    elementWithFocus.MoveFocus(request);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.F2)
            {
                OpenGraf(sender);
            }
        }

        /// <summary>
        /// async void, so callers such as OpenGraf do not wait for the dictionary window to finish.
        /// </summary>
        private async void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The dictionary is chosen for the document's date, so codes valid at that date are
            // offered.
            DateTime date = GTDService.GetDocumentDate(DataSource);
            BaseDictionary dic = AppData.Dictionarys.GetDictionary(7,date); //тнвэд
            // The window returned for this dictionary must be a dlgTnvedTree, or the casts below
            // throw. It opens on the code currently typed in g33_1, with MinLength set to 10.
            BaseDictWindow win = dic.NewWindow();
            ((dlgTnvedTree)win).MinLength = 10;
            ((dlgTnvedTree)win).CodeToSelect = g33_1.Text;
            await dic.ExecWindowed(DataSource, win, false);
        }

        private void link34_Click(object sender, RoutedEventArgs e)
        {
            DateTime date = GTDService.GetDocumentDate(DataSource);
            BaseDictionary dic = AppData.Dictionarys.GetDictionary(1, date); //страны
            // The selected country is passed straight into the entry's g34 object, which g34's
            // Code binding displays.
            dic.Exec(DataSource.g34, null);
        }

        /// <summary>
        /// Relies on Keyboard.FocusedElement rather than its arguments, so the click and F2 paths
        /// call it with nulls. Focus on g31 opens the editor only if the top layer is not already
        /// an eG31, so refocusing g31 from inside that layer does not stack a second copy.
        /// </summary>
        private void canvas31_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (LayerManager != null)
                if (LayerManager.DoBack == false)
                {
                    if (System.Windows.Input.Keyboard.FocusedElement == link31)
                    {
                        Open31();
                    }
                    else
                    {
                        FrameworkElement f = (FrameworkElement)Keyboard.FocusedElement;
                        if (f == g31)
                        {
                            if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG31))
                                Open31();
                        }
                    }
                }
        }

        private void link31_Click(object sender, RoutedEventArgs e)
        {
            canvas31_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Maps a field to its detail editor or dictionary. A sender not listed here, such as the
        /// one passed in by g39_MouseDoubleClick, is ignored.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == g31)
            {
                canvas31_GotKeyboardFocus(null, null);
                return;
            }
            // This branch has no return, but no later check can match g33_1, so only the TNVED
            // dictionary opens.
            if (sender == g33_1)
            {
                Hyperlink_Click(null, null);
            }
            if (sender == g34)
            {
                link34_Click(null, null);
                return;
            }
            if (sender == g36_Sbor || sender == g36_NDS || sender == g36_Excis || sender == g36_Duty)
            {
                link36_Click(null, null);
                return;
            }
            if (sender == g44)
            {
                canvas44_GotKeyboardFocus(null, null);
                return;
            }
        }

        /// <summary>
        /// razdel also selects a sub-section of the eG31 editor to open at once. 0 opens only the
        /// main editor; 1 and 3 to 6 focus the matching canvas; 2 opens section 31_2; 21, 22 and 23
        /// open section 31_2 with 1, 2 or 3. Any other value acts like 0.
        /// </summary>
        private void Open31(int razdel = 0)
        {
            // Skipped while the layer manager is going back or when an eG31 is already the active
            // layer.
            if (LayerManager.DoBack == false)
                if (LayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG31))
                {
                    eG31 p = new eG31();
                    // The editor's title is taken from the first text run of link31, so link31's
                    // first inline must be a Run.
                    p.SetTitle(((Run)link31.Inlines.First()).Text);
                    p.ReplaceNumSubtitles("4");
                    Binding b = new Binding("g31");
                    b.Source = DataSource;
                    // OneTime passes the g31 object itself to the editor; later replacing data.g31
                    // would not reach an already open editor.
                    b.Mode = BindingMode.OneTime;
                    p.SetBinding(eG31.DataSourceProperty, b);
                    // The layer is placed 10 px right of and below canvas31. This control's own
                    // Canvas.Top is added to the vertical offset because the layer manager places
                    // layers relative to the parent canvas.
                    LayerManager.AddLayer((int)Canvas.GetLeft(canvas31) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas31) + 10, p, g31);
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(p), p.eGoodsGroupDescription);

                    switch (razdel)
                    {
                        case 0:
                            break;
                        case 1:
                            p.canvas31_1_GotKeyboardFocus(null, null);
                            break;
                        case 2:
                            p.Open31_2();
                            break;
                        case 3:
                            p.canvas31_3_GotKeyboardFocus(null, null);
                            break;
                        case 4:
                            p.canvas31_4_GotKeyboardFocus(null, null);
                            break;
                        case 5:
                            p.canvas31_5_GotKeyboardFocus(null, null);
                            break;
                        case 6:
                            p.canvas31_6_GotKeyboardFocus(null, null);
                            break;
                        case 21:
                            p.Open31_2(1);
                            break;
                        case 22:
                            p.Open31_2(2);
                            break;
                        case 23:
                            p.Open31_2(3);
                            break;

                    }
                }
        }

        /// <summary>
        /// Unlike Open31 and Open44, this does not check DoBack or the active layer. Every call
        /// from link36_Click or F2 on any of the four g36 fields adds a new eG36 layer.
        /// </summary>
        private void Open36()
        {
            eG36 p = new eG36();
            p.Title.Text = ((Run)link36.Inlines.First()).Text;
            Binding b = new Binding("g36");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            p.SetBinding(eG36.DataSourceProperty, b);
            // Placed from canvas34's left edge and canvas36's top, offset by 10 px, with g36_NDS
            // passed as the related field.
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas34) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas36) + 10, p, g36_NDS);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(p), p.eSbor);
        }

        private void canvas36_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void link36_Click(object sender, RoutedEventArgs e)
        {
            Open36();
        }

        private delegate bool
            SetFocusDelegate();

        private void g44_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }

        /// <summary>
        /// Opens the g44 detail editor with focus on its document mode code field; its placement
        /// follows the same rule as Open31.
        /// </summary>
        private void Open44()
        {
            eG44_ p = new eG44_();
            Binding b = new Binding("g44");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            p.SetBinding(eG44_.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas44) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas44) + 10, p, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(p), p.ePresentedDocumentModeCode);
        }

        /// <summary>
        /// Same rule as canvas31_GotKeyboardFocus: focus on link44 always opens, and focus on g44
        /// opens only when an eG44_ is not already the active layer.
        /// </summary>
        private void canvas44_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack == false)
            {
                if (Keyboard.FocusedElement == link44)
                {
                    Open44();
                }
                else
                {
                    FrameworkElement f = (FrameworkElement)Keyboard.FocusedElement;
                    if (f == g44)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG44_))
                            Open44();
                    }
                }
            }
        }

        private void g39_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }



        private void link44_Click(object sender, RoutedEventArgs e)
        {
            canvas44_GotKeyboardFocus(null, null);
        }

        private void g33_3_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Only the first character is checked, so a typed composition that starts with a digit is
        /// accepted whole.
        /// </summary>
        private void g33_3_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && !Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only valid for PGC goods; any other entry type throws.
        /// </summary>
        private void linkTypeCorrect_Click(object sender, RoutedEventArgs e)
        {
            var goody = DataSource as PGCGoody;
            if (goody == null)
                throw new Exception("Объект не являеться PGC. Broker.PGC.eGoods.linkTypeCorrect_Click()");

            PGC_TypeOfCorections dlg = new PGC_TypeOfCorections(goody.G45a);
            // The dialog's GetResult value is written back once the dialog closes.
            dlg.ShowDialog();
            goody.G45a = dlg.GetResult();

            // When the copy-to-all box is ticked and the owner is a PGC, the same correction type
            // is applied through the PGC to all of its goods.
            if (dlg.CheckBox_copytoall.IsChecked == true
                && goody.MainObject is BrokerDataClasses.PaymentGuaranteeCalculation.PGC)
            {
                ((BrokerDataClasses.PaymentGuaranteeCalculation.PGC)goody.MainObject).CopyG45aToAll(goody.G45a);
            }
        }

        private void G32_2_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace or Delete clears the combo's value to null. The key is not marked handled,
            // so the editor also processes it.
            if(e.Key == Key.Back || e.Key == Key.Delete)
            {
                (sender as ComboBoxEdit).EditValue = null;
            }
        }

        /// <summary>
        /// Opens the g31 editor directly at sub-section 1.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Open31(1);
        }

        private void link10_Click(object sender, RoutedEventArgs e)
        {
            DateTime date = GTDService.GetDocumentDate(DataSource);
            BaseDictionary dic = AppData.Dictionarys.GetDictionary(2,date);
            // The chosen entry is passed into g41.Name, whose Code is shown by g41_2.
            dic.Exec(DataSource.g41.Name, null);
        }
    }
}
