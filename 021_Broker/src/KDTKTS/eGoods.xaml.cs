/*
 * Lays out and edits one goods item (a GTDGoody) of a document in a WPF UserControl whose editors
 * are bound to that item's columns. Assigning DataSource triggers DataSourceChnaged, which
 * detaches handlers from the previous item, subscribes to the new item, its g37 and its parent
 * GTD, binds every editor, and restyles editors by item kind. The PropertyChanged handlers then
 * keep derived UI in step: strikethrough on g42 and g45, the TNVED instructions button, the g33_3
 * lock and a modal cost dialog. Enter, F2, clicks and focus changes open either dictionary windows
 * or popup editors for a column. The popup editors are added as layers to LayerManager, and some
 * choose a second variant when the parent GTD has Resolution 2.
 */
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.Service;
using DevExpress.Xpf.Editors;
using Sector.Core;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace Broker.KDTKTS
{
    public partial class eGoods : UserControl, IComponentConnector
    {
        /// <summary>
        /// Host for the popup editors and owner for the modal dialogs. It must be assigned before
        /// any Open*, link* or dialog handler runs, because only canvas31_GotKeyboardFocus checks
        /// it for null.
        /// </summary>
        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set { fLayerManager = value; }
        }
        /// <summary>
        /// Backing field; several Open* and canvas*_GotKeyboardFocus methods read it directly
        /// instead of going through the property.
        /// </summary>
        protected LayerManager fLayerManager;

        /// <summary>
        /// When G33PrintC is false, the text editor g33_2_2 gets the disabled look; otherwise the
        /// combo CB_g33_2_2 does. Exactly one of the two is greyed out from construction on.
        /// </summary>
        public eGoods()
        {
            InitializeComponent();

            if (!AppData.Properties.G33Property.G33PrintC) g33_2_2.Style = (Style)TryFindResource("GTDTextEditDisable");
            else CB_g33_2_2.Style = (Style)TryFindResource("GTDTextEditDisable");
        }


        /// <summary>
        /// Every assignment of a different value runs DataSourceChnaged, which rebuilds all
        /// bindings and event subscriptions for the new item.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Registers the property once per type, before any instance exists, with DataSourceChnaged
        /// as its change callback.
        /// </summary>
        static eGoods()
        {
            var metadata = new PropertyMetadata(DataSourceChnaged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(GTDGoody), typeof(eGoods), metadata);
        }

        /// <summary>
        /// Reverses the subscriptions that DataSourceChnaged made on a previous item, so edits to
        /// that item stop reaching this control. The control to detach is passed in as c; the one
        /// call site passes the same instance as this.
        /// </summary>
        private void ClearRefEvent(GTDGoody data, eGoods c)
        {
            data.g37.PropertyChanged -= c.g37_PropertyChanged;
            data.PropertyChanged -= c.data_PropertyChanged;
            data.PropertyChanged -= c.G42_PropertyChanged;

            // The parent is only subscribed when it is a GTD, so the unsubscribe makes the same
            // test.
            if (data.MainObject is BrokerDataClasses.GTD gtd)
            {
                gtd.PropertyChanged -= c.gtd_PropertyChanged;
            }
        }

        private void EGoods_OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs in this order: reject null or a foreign type, detach the old item, subscribe to the
        /// new one, bind each column, hook the parent GTD, compute TNVED instructions, then apply
        /// the styles for total, list or ordinary items. Because the same control can be given
        /// another item, every styling branch sets its styles explicitly rather than relying on an
        /// earlier state.
        /// </summary>
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value throws, so DataSource cannot be cleared. Handlers on an item are
            // removed only when another item replaces it.
            if (e.NewValue == null) throw new Exception("eGoods.DataSource не может быть null.");

            if (e.NewValue is GTDGoody)
            {
                eGoods c = (eGoods)sender;
                GTDGoody data = (GTDGoody)e.NewValue;

                if (e.OldValue != null) c.ClearRefEvent((GTDGoody)e.OldValue, c);
                // Removing before adding keeps at most one subscription of this handler on the
                // item, so each change event reaches it once.
                data.PropertyChanged -= c.data_PropertyChanged;
                data.PropertyChanged += c.data_PropertyChanged;
                data.g37.PropertyChanged -= c.g37_PropertyChanged;
                data.g37.PropertyChanged += c.g37_PropertyChanged;

                Binding b;
                // One print template is shared by the four HLTextBox editors (g31, g39, g40, g44);
                // each also gets a component name equal to its column and the common AddedText.
                var template = AppData.Report.GetTemplate(2);

                b = new Binding("StringValue");
                b.Source = data.g31;
                b.Mode = BindingMode.TwoWay;
                c.g31.PrintTemplate = template;
                c.g31.ComponentName = "g31";
                c.g31.AddedText = PrintGTD.AddedText;
                // HLTextBox editors bind their TextProperty to the StringValue of the column
                // sub-object, not to EditValue like the other editors.
                c.g31.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

                // The goods number is one-way, so it is shown here but cannot be edited from this
                // control.
                b = new Binding("GoodyNum");
                b.Source = data;
                b.Mode = BindingMode.OneWay;
                c.g32.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("g32_2");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g32_2.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("g33");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g33_1.SetBinding(BaseEdit.EditValueProperty, b);

                c.CIMSign_textedit.SetBinding(BaseEdit.EditValueProperty, new Binding("CIMSign") { Source = data, Mode = BindingMode.TwoWay });

                b = new Binding("TnvedDopCode");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g33_3.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("g33_1_1");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g33_2.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("g33_1_2");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g33_2_2.SetBinding(BaseEdit.EditValueProperty, b);

                // The combo only displays RestrictionSign_sum; the signs themselves are edited in
                // the selector windows opened by OpenClassificator.
                b = new Binding("RestrictionSign_sum");
                b.Source = data;
                b.Mode = BindingMode.OneWay;
                c.CB_g33_2_2.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("g33_1_4");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g33_2_4.SetBinding(BaseEdit.EditValueProperty, b);

                // g34 and g34b bind Code on their sub-objects; link34_Click and link34b_Click fill
                // those same objects from a dictionary, and the bound editors refresh from them.
                b = new Binding("Code");
                b.Source = data.g34;
                b.Mode = BindingMode.TwoWay;
                c.g34.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = data.g34b;
                b.Mode = BindingMode.TwoWay;
                c.g34b.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("g35");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g35.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                // Each of the four g36 payment sub-objects (Duty, NDS, Excise, Tax) is bound
                // through its own Code property.
                b = new Binding("Code");
                b.Source = data.g36.Duty;
                b.Mode = BindingMode.TwoWay;
                c.g36_Duty.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = data.g36.NDS;
                b.Mode = BindingMode.TwoWay;
                c.g36_NDS.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = data.g36.Excise;
                b.Mode = BindingMode.TwoWay;
                c.g36_Excis.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = data.g36.Tax;
                b.Mode = BindingMode.TwoWay;
                c.g36_Sbor.SetBinding(BaseEdit.EditValueProperty, b);

                // The regime code comes from the parent and is read-only here. The cast needs
                // MainObject to be a GTD; any other type throws InvalidCastException at this
                // point.
                b = new Binding("RegimeCode");
                b.Source = ((BrokerDataClasses.GTD)data.MainObject).Regime;
                b.Mode = BindingMode.OneWay;
                c.g37_1.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("G37_2");
                b.Source = data.g37;
                b.Mode = BindingMode.TwoWay;
                c.g37_2.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("G37_3");
                b.Source = data.g37;
                b.Mode = BindingMode.TwoWay;
                c.g37_3.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("g38");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g38.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                b = new Binding("g38_2");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g38_2.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                b = new Binding("StringValue");
                b.Source = data.g39;
                b.Mode = BindingMode.TwoWay;
                c.g39.PrintTemplate = template;
                c.g39.ComponentName = "g39";
                c.g39.AddedText = PrintGTD.AddedText;
                c.g39.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

                b = new Binding("StringValue");
                b.Source = data.g40;
                b.Mode = BindingMode.TwoWay;
                c.g40.PrintTemplate = template;
                c.g40.ComponentName = "g40";
                c.g40.AddedText = PrintGTD.AddedText;
                c.g40.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

                // g41 binds the quantity two-way and the unit code one-way from g41.Name.
                b = new Binding("CountValue");
                b.Source = data.g41;
                b.Mode = BindingMode.TwoWay;
                c.g41_1.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = data.g41.Name;
                b.Mode = BindingMode.OneWay;
                c.g41_2.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Count");
                b.Source = data.g42;
                b.Mode = BindingMode.TwoWay;
                c.g42.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);
                // G42_PropertyChanged is subscribed on the item itself and then called once by
                // hand. This makes the strikethrough match the current value before any change
                // event arrives; the handler ignores sender, so null is passed.
                data.PropertyChanged += c.G42_PropertyChanged;
                c.G42_PropertyChanged(null, new PropertyChangedEventArgs("g42GratisDelivery"));

                b = new Binding("CodePlase");
                b.Source = data.g43;
                b.Mode = BindingMode.TwoWay;
                // PropertyChanged as the trigger pushes every keystroke into g43 at once, instead
                // of waiting until the editor loses focus.
                b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                c.g43_1.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("CodeR");
                b.Source = data.g43;
                b.Mode = BindingMode.TwoWay;
                b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                c.g43_2.SetBinding(BaseEdit.EditValueProperty, b);

                // g44 is one-way here; it is changed only through the popup opened by Open44.
                b = new Binding("StringValue");
                b.Source = data.g44;
                b.Mode = BindingMode.OneWay;
                c.g44.PrintTemplate = template;
                c.g44.ComponentName = "g44";
                c.g44.AddedText = PrintGTD.AddedText;
                c.g44.SetBinding(RepoLibrary.HLTextBox.TextProperty, b);

                b = new Binding("g45");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g45.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                // G45Prev and G45a are display-only; G45a is changed through
                // linkTypeCorrect_Click.
                c.g45_pre.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("G45Prev") { Source = data, Mode = BindingMode.OneWay });
                c.g45a.SetBinding(BaseEdit.EditValueProperty, new Binding("G45a") { Source = data, Mode = BindingMode.OneWay });
                // Same manual call as for g42, this time to set the g45 strikethrough from
                // Is_g45_clear.
                c.G42_PropertyChanged(null, new PropertyChangedEventArgs("Is_g45_clear"));

                b = new Binding("g46");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                c.g46.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                // Subscribing to the parent lets gtd_PropertyChanged refresh the instructions and
                // the g33_3 lock when Regime or DateCalculate changes.
                if (data.MainObject is BrokerDataClasses.GTD gtd)
                {
                    gtd.PropertyChanged -= c.gtd_PropertyChanged;
                    gtd.PropertyChanged += c.gtd_PropertyChanged;

                    // For documents whose gA date is on or after the cutoff in the code, the
                    // additional code editor g33_3 becomes read-only with the disabled style.
                    if (gtd != null && gtd.gA.Date >= new DateTime(2018, 4, 1))
                    {
                        c.g33_3.IsReadOnly = true;
                        c.g33_3.Style = (Style)c.TryFindResource("GTDTextEditDisable");
                    }
                }

                // Fills g31.TnvedInstructions for the new item and shows or hides
                // bTnvedInstructions to match.
                c.UpdateTnvedInstructions(data);

                // A total item disables g33_2, g34, the four g36 codes and g37_2, but leaves g33_1
                // and CB_g33_2_2 as they were. A list item also disables g33_1 and the restriction
                // combo. An ordinary item restores the normal style on all of them and re-enables
                // the combo.
                if (data.IsTotalGoody)
                {
                    // FindResource searches this control, its ancestors and the application
                    // resources for the style key.
                    var r = c.FindResource("GTDTextEditDisable");
                    if (r != null && r is Style)
                    {
                        c.g33_2.Style = (Style)r;
                        c.g34.Style = (Style)r;
                        c.g36_Sbor.Style = (Style)r;
                        c.g36_Duty.Style = (Style)r;
                        c.g36_Excis.Style = (Style)r;
                        c.g36_NDS.Style = (Style)r;
                        c.g37_2.Style = (Style)r;
                    }
                }
                else if (data.IsListGoodys)
                {
                    var r = c.FindResource("GTDTextEditDisable");
                    if (r != null && r is Style)
                    {
                        c.g33_1.Style = (Style)r;
                        c.g33_2.Style = (Style)r;
                        c.CB_g33_2_2.Style = (Style)r;
                        c.CB_g33_2_2.IsEnabled = false;
                        c.g34.Style = (Style)r;
                        c.g36_Sbor.Style = (Style)r;
                        c.g36_Duty.Style = (Style)r;
                        c.g36_Excis.Style = (Style)r;
                        c.g36_NDS.Style = (Style)r;
                        c.g37_2.Style = (Style)r;
                    }
                }
                else
                {
                    var r = c.FindResource("GTDTextEdit");
                    if (r != null && r is Style)
                    {
                        c.g33_1.Style = (Style)r;
                        c.g33_2.Style = (Style)r;
                        c.CB_g33_2_2.Style = (Style)r;
                        c.CB_g33_2_2.IsEnabled = true;
                        c.g34.Style = (Style)r;
                        c.g36_Sbor.Style = (Style)r;
                        c.g36_Duty.Style = (Style)r;
                        c.g36_Excis.Style = (Style)r;
                        c.g36_NDS.Style = (Style)r;
                        c.g37_2.Style = (Style)r;
                    }
                }

                c.RefreshStateDopCode();
            }
            else throw new Exception("eGoods.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Reacts only to Regime and DateCalculate on the parent GTD. Both affect which TNVED
        /// instructions apply and whether g33_3 stays editable.
        /// </summary>
        private void gtd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Regime" || e.PropertyName == "DateCalculate")
            {
                UpdateTnvedInstructions(DataSource);

                if (sender is BrokerDataClasses.GTD gtd)
                {
                    // Unlike the check made at bind time, this toggles both ways. A date on or
                    // after the cutoff locks g33_3; an earlier date unlocks it and restores the
                    // normal style.
                    if (gtd.gA.Date >= new DateTime(2018, 4, 1))
                    {
                        g33_3.IsReadOnly = true;
                        g33_3.Style = (Style)TryFindResource("GTDTextEditDisable");
                    }
                    else
                    {
                        g33_3.IsReadOnly = false;
                        g33_3.Style = (Style)TryFindResource("GTDTextEdit");
                    }
                }
            }
        }

        /// <summary>
        /// Instructions are computed only once today's date has reached TransitionPeriodDateSprG31;
        /// before that they are set to an empty string. The button is collapsed whenever the result
        /// is null or empty. A null item changes nothing, and the button keeps its previous
        /// visibility.
        /// </summary>
        private void UpdateTnvedInstructions(GTDGoody data)
        {
            if (data != null)
            {
                if (AppData.Properties.TransitionPeriodProperty.TransitionPeriodDateSprG31.Date <= DateTime.Now.Date)
                {
                    var tnv = new TnvedInstructions();
                    data.g31.TnvedInstructions = tnv.GetInstructions(data.g31);
                }
                else
                {
                    data.g31.TnvedInstructions = "";
                }

                bTnvedInstructions.Visibility = string.IsNullOrEmpty(data.g31.TnvedInstructions) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// When G37_2 changes to "21" while G37_1 is "40", a modal StoimSyrWindow opens with the
        /// current g31.StoimSyr. Example: G37_1 "40", G37_2 edited from "00" to "21", dialog shown,
        /// OK writes dlg.StoimSyr back. Cancel or close leaves StoimSyr unchanged.
        /// </summary>
        private void g37_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The parent's DontShowStoimSir flag is checked first, so it suppresses the dialog
            // whatever property changed.
            if (DataSource.MainObject is BrokerDataClasses.GTD && ((BrokerDataClasses.GTD)DataSource.MainObject).DontShowStoimSir) return;
            if (e.PropertyName == "G37_2" && DataSource.g37.G37_2 == "21" && DataSource.g37.G37_1 == "40")
            {
                var dlg = new GTD.StoimSyrWindow(DataSource.g31.StoimSyr);
                dlg.Owner = LayerManager.Owner;
                bool? res = dlg.ShowDialog();
                if (res == true)
                {
                    DataSource.g31.StoimSyr = dlg.StoimSyr;
                }
            }
        }

        /// <summary>
        /// Handles two property names and ignores all others. g42GratisDelivery strikes through
        /// g42, and Is_g45_clear strikes through g45. It is called both from item events and by
        /// hand from DataSourceChnaged.
        /// </summary>
        private void G42_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "g42GratisDelivery")
            {
                g42.TextDecorations = DataSource.g42GratisDelivery ? TextDecorations.Strikethrough : null;
            }
            else if (e.PropertyName == "Is_g45_clear")
            {
                if (DataSource.Is_g45_clear)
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
        /// On DopCodeExists it refreshes the additional-code state. On g33, a new commodity code,
        /// it moves focus to g33_3 and recomputes the TNVED instructions for the new code.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DopCodeExists")
            {
                RefreshStateDopCode();
            }
            else if (e.PropertyName == "g33")
            {
                // BeginInvoke queues the focus move until the current change has finished
                // processing, instead of taking focus while the binding update is still under way.
                Dispatcher.BeginInvoke(new SetFocusDelegate(g33_3.Focus));
                UpdateTnvedInstructions(DataSource);
            }
        }

        /// <summary>
        /// Matches the bool-returning signature of UIElement.Focus so it can be passed to
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private delegate bool SetFocusDelegate();

        private void RefreshStateDopCode()
        {
        }

        /// <summary>
        /// The getter uses as, so any non-GTDGoody value reads as null; the change callback already
        /// refuses such values on assignment.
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

        /// <summary>
        /// Change notification for this control itself; it is raised only through DoPropertyChange.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies nothing and does nothing when there are no subscribers; otherwise it raises with
        /// this as sender.
        /// </summary>
        protected void DoPropertyChange(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reports any change in the attached list as a change of GoodyCount on this control.
        /// </summary>
        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            DoPropertyChange("GoodyCount");
        }

        /// <summary>
        /// Enter on g33_1 jumps to g33_3 without marking the key handled. Enter on g33_3 jumps to
        /// g31. Enter anywhere else moves to the next element in tab order. F2 opens the editor or
        /// dictionary for the sender through OpenGraf.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (sender == g33_1)
                {
                    // While the flag is set, any LostFocus of g33_3 raised during this Focus call
                    // skips the additional-code check in g33_3_LostFocus.
                    lockFocusG33_3 = true;
                    g33_3.Focus();
                    lockFocusG33_3 = false;
                    return;
                }
                if (sender == g33_3)
                {
                    g31.Focus();
                    e.Handled = true;
                    return;
                }

                ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                // Marking the key handled stops it from bubbling further after focus has moved.
                e.Handled = true;
                return;
            }
            if (e.Key == Key.F2)
            {
                OpenGraf(sender);
                return;
            }
        }

        /// <summary>
        /// Opens the dictionary window for the document's date as a dlgTnvedTree, with MinLength 10
        /// and the current g33_1 text preselected. If the window is of another type, the casts
        /// throw. As an async void handler, a failure is raised on the dispatcher. A true result
        /// moves focus to g33_2.
        /// </summary>
        private async void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The dictionary is requested for this date, so the edition that matches the document
            // is used.
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            var dic = AppData.Dictionarys.GetDictionary(7, dt);
            var box = dic.NewWindow();

            ((Broker.SprDlg.dlgTnvedTree)box).MinLength = 10;
            ((Broker.SprDlg.dlgTnvedTree)box).CodeToSelect = g33_1.Text;

            bool res = await dic.ExecWindowed(DataSource, box);
            if (res == true)
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g33_2);
            }
        }

        /// <summary>
        /// Fills g34 from the dictionary for the document date. Success moves focus on to g34b, the
        /// next country editor.
        /// </summary>
        private void link34_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(1, dt).Exec(DataSource.g34, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g34b);
            }
        }

        /// <summary>
        /// Adds nothing while LayerManager is going back or when an eG31 is already the active
        /// layer, so a second g31 editor is never stacked on top. The OneTime binding hands eG31
        /// the current g31 object once. The layer is placed 10 units right of canvas31 and 10 below
        /// its top within this control; for example, this at top 100 and canvas31 at 40 gives y
        /// 150. razdel picks the first subsection: 1 and 3 to 6 simulate focus on that canvas, 2
        /// and 21 to 23 call Open31_2 with 0 to 3, and 0 or any other value opens with no
        /// subsection.
        /// </summary>
        private void Open31(int razdel = 0)
        {
            if (LayerManager.DoBack == false && LayerManager.ActiveLayer.GetType() != typeof(GTD.eG31))
            {
                var inst = new GTD.eG31();
                inst.IsOpenedFromKDTKTS = true;
                Binding b = new Binding("g31");
                b.Source = DataSource;
                b.Mode = BindingMode.OneTime;
                inst.SetBinding(GTD.eG31.DataSourceProperty, b);
                LayerManager.AddLayer((int)Canvas.GetLeft(canvas31) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas31) + 10,
                  inst, g31);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(inst), inst.eGoodsGroupDescription);

                switch (razdel)
                {
                    case 1:
                        inst.canvas31_1_GotKeyboardFocus(null, null);
                        break;
                    case 2:
                        inst.Open31_2(0);
                        break;
                    case 3:
                        inst.canvas31_3_GotKeyboardFocus(null, null);
                        break;
                    case 4:
                        inst.canvas31_4_GotKeyboardFocus(null, null);
                        break;
                    case 5:
                        inst.canvas31_5_GotKeyboardFocus(null, null);
                        break;
                    case 6:
                        inst.canvas31_6_GotKeyboardFocus(null, null);
                        break;
                    case 21:
                        inst.Open31_2(1);
                        break;
                    case 22:
                        inst.Open31_2(2);
                        break;
                    case 23:
                        inst.Open31_2(3);
                        break;
                }
            }
        }

        /// <summary>
        /// Also called with null arguments from link31_Click and OpenGraf, so it decides from
        /// Keyboard.FocusedElement rather than from its arguments. It opens the g31 editor when
        /// link31 has focus, or when g31 has focus and no eG31 is already active.
        /// </summary>
        private void canvas31_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (LayerManager != null && LayerManager.DoBack == false)
            {
                if (Keyboard.FocusedElement == link31)
                {
                    Open31();
                    return;
                }
                FrameworkElement el = (FrameworkElement)Keyboard.FocusedElement;
                if (el == g31 && fLayerManager.ActiveLayer.GetType() != typeof(GTD.eG31))
                {
                    Open31();
                    return;
                }
            }
        }

        /// <summary>
        /// Goes through the focus handler instead of calling Open31 directly, so the same focus and
        /// active-layer checks apply.
        /// </summary>
        private void link31_Click(object sender, RoutedEventArgs e)
        {
            canvas31_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Maps the editor that received F2 or a double click to its popup or dictionary. The g33_1
        /// branch has no return, but none of the later comparisons can match that same sender.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == g31)
            {
                canvas31_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == g33_1)
            {
                Hyperlink_Click(null, null);
            }
            if (sender == g34)
            {
                link34_Click(null, null);
                return;
            }
            if (sender == g34b)
            {
                link34b_Click(null, null);
                return;
            }
            if (sender == g36_Sbor || sender == g36_NDS || sender == g36_Excis || sender == g36_Duty)
            {
                link36_Click(null, null);
                return;
            }
            if (sender == g37_3 || sender == g37_2 || sender == g37_1)
            {
                linkG37_Click(null, null);
                return;
            }
            if (sender == g39)
            {
                link39_Click(null, null);
                return;
            }
            if (sender == g40)
            {
                canvas40_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == g44)
            {
                canvas44_GotKeyboardFocus(null, null);
                return;
            }
        }

        /// <summary>
        /// The second-resolution editor is used only when the parent is a GTD with Resolution 2.
        /// Any other parent, including one that is not a GTD, gets the first-resolution editor.
        /// </summary>
        private void Open40()
        {
            if (DataSource.MainObject is BrokerDataClasses.GTD gtd && gtd.Resolution == 2) OpenG40ResolutionTwo();
            else OpenG40ResolutionOne();
        }

        private void OpenG40ResolutionOne()
        {
            var inst = new GTD.eG40();
            Binding b = new Binding("g40");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            inst.SetBinding(GTD.eG40.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas40) - 200, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas40) + 10,
              inst, g40);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(inst), inst.DefaultElement);
        }

        /// <summary>
        /// The R2 editor receives a view model that wraps DataSource.g40, instead of being bound
        /// through DataSourceProperty.
        /// </summary>
        private void OpenG40ResolutionTwo()
        {
            var inst = new GTD.R2.G40Components.ViewModels.eG40_R2ViewModel(DataSource.g40);
            var window = new GTD.R2.G40Components.eG40_r2(inst);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas40) - 200, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas40) + 10, window, g40);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(window), window.DefaultElement);
        }

        /// <summary>
        /// Opens the g40 editor when link40 has focus, or when g40 has focus, no eG40 is active and
        /// g37_2 does not read "00". With "00" in g37_2, focusing g40 opens nothing.
        /// </summary>
        private void canvas40_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack == false)
            {
                if (Keyboard.FocusedElement == link40)
                {
                    Open40();
                    return;
                }
                FrameworkElement el = (FrameworkElement)Keyboard.FocusedElement;
                if (el == g40 && fLayerManager.ActiveLayer.GetType() != typeof(GTD.eG40) &&
                    g37_2.Text != "00")
                {
                    Open40();
                    return;
                }
            }
        }

        private void link40_Click(object sender, RoutedEventArgs e)
        {
            canvas40_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Opens eG36 for all four g36 codes. Its left edge is taken from canvas34 and its top from
        /// canvas36, and focus starts in eSbor. There is no check for an already open eG36.
        /// </summary>
        private void Open36()
        {
            var inst = new GTD.eG36();
            Binding b = new Binding("g36");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            inst.SetBinding(GTD.eG36.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas34) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas36) + 10,
              inst, g36_NDS);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(inst), inst.eSbor);
        }

        private void canvas36_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void link36_Click(object sender, RoutedEventArgs e)
        {
            Open36();
        }

        /// <summary>
        /// Fills g37 from the dictionary for the document date; success moves focus to g38.
        /// </summary>
        private void linkG37_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(9, dt).Exec(DataSource.g37, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g38);
            }
        }

        /// <summary>
        /// Goes through canvas39_GotKeyboardFocus, so the same focus and active-layer checks apply
        /// to a click.
        /// </summary>
        private void link39_Click(object sender, RoutedEventArgs e)
        {
            canvas39_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Opens eG39 with a one-time binding to the current g39 object and starts focus in
        /// eOstCurrency.
        /// </summary>
        private void Open39()
        {
            var inst = new GTD.eG39();
            Binding b = new Binding("g39");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            inst.SetBinding(GTD.eG39.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas37) - 100, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas39) + 10,
              inst, g39);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(inst), inst.eOstCurrency);
        }

        /// <summary>
        /// The second test compares the focused element's DataContext with the g39 editor, not the
        /// element itself, and opens only when no eG39 is active.
        /// </summary>
        private void canvas39_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack == false)
            {
                if (Keyboard.FocusedElement == link39)
                {
                    Open39();
                    return;
                }
                FrameworkElement el = (FrameworkElement)Keyboard.FocusedElement;
                if (el.DataContext == g39 && fLayerManager.ActiveLayer.GetType() != typeof(GTD.eG39))
                {
                    Open39();
                    return;
                }
            }
        }

        /// <summary>
        /// A double click takes the same route as F2, through OpenGraf and then
        /// canvas44_GotKeyboardFocus.
        /// </summary>
        private void g44_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }

        /// <summary>
        /// Same resolution choice as Open40, so a parent that is not a GTD gets the
        /// first-resolution editor.
        /// </summary>
        private void Open44()
        {
            if (DataSource.MainObject is BrokerDataClasses.GTD gtd && gtd.Resolution == 2) OpenG44ResolutionTwo();
            else OpenG44ResolutionOne();
        }

        /// <summary>
        /// Both variants place the layer at the same spot, 10 units inside canvas44, and start
        /// focus in ePresentedDocumentModeCode.
        /// </summary>
        private void OpenG44ResolutionOne()
        {
            var inst = new GTD.eG44_();
            Binding b = new Binding("g44");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            inst.SetBinding(GTD.eG44_.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas44) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas44) + 10,
              inst, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(inst), inst.ePresentedDocumentModeCode);
        }

        private void OpenG44ResolutionTwo()
        {
            var inst = new GTD.R2.G44Components.eG44_R2();
            Binding b = new Binding("g44");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            inst.SetBinding(GTD.R2.G44Components.eG44_R2.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas44) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas44) + 10,
              inst, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(inst), inst.ePresentedDocumentModeCode);
        }

        /// <summary>
        /// Both g44 editor types are checked, so focusing g44 while either one is active does not
        /// open another.
        /// </summary>
        private void canvas44_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack == false)
            {
                if (Keyboard.FocusedElement == link44)
                {
                    Open44();
                    return;
                }
                FrameworkElement el = (FrameworkElement)Keyboard.FocusedElement;
                if (el == g44 && fLayerManager.ActiveLayer.GetType() != typeof(GTD.eG44_) && fLayerManager.ActiveLayer.GetType() != typeof(GTD.R2.G44Components.eG44_R2))
                {
                    Open44();
                    return;
                }
            }
        }

        /// <summary>
        /// Routes a double click on g39 through OpenGraf, which ends in canvas39_GotKeyboardFocus.
        /// </summary>
        private void g39_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }

        /// <summary>
        /// Goes through canvas44_GotKeyboardFocus, so the same focus and active-layer checks apply
        /// to a click.
        /// </summary>
        private void link44_Click(object sender, RoutedEventArgs e)
        {
            canvas44_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// For documents at or after the cutoff, it only shows a message. Otherwise it looks up the
        /// TNVED record for the g33_1 text and shows the additional-code tree. The chosen row is
        /// copied into the item with Assign. Missing record or missing tree each produce a message.
        /// A parent that is not a GTD makes the cast throw; a null parent falls through to the
        /// lookup.
        /// </summary>
        private void linkDopCodes_Click(object sender, RoutedEventArgs e)
        {
            var gtd = (BrokerDataClasses.GTD)DataSource.MainObject;

            if (gtd != null && gtd.gA.Date >= new DateTime(2018, 4, 1))
            {
                MessageBox.Show("Доп. коды не используются", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                DateTime dt = GTDService.GetDocumentDate(DataSource);
                var dic = (BrokerDataClasses.Spr.sprTnved)AppData.Dictionarys.GetDictionary(7, dt);

                var tnvedInfo = dic.GetTnvedRecByCode(g33_1.Text);

                if (tnvedInfo != null)
                {
                    if (tnvedInfo.DopCodesTree != null)
                    {
                        Broker.SprDlg.DlgTnvedDopCodes window = new Broker.SprDlg.DlgTnvedDopCodes(g33_1.Text, tnvedInfo.DopCodesTree);
                        window.Owner = LayerManager.Owner;
                        bool? res = window.ShowDialog();
                        if (res == true)
                        {
                            DataSource.Assign(window.SelectedRow);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Для выбранного кода ТНВЭД не найдены дополнительные коды!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    MessageBox.Show("Выберите код ТНВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Set only around the programmatic focus move in ClassKeyUp, so that g33_3_LostFocus skips
        /// its check during that call.
        /// </summary>
        private bool lockFocusG33_3 = false;

        /// <summary>
        /// After the user leaves g33_3 on a pre-cutoff document, it opens the additional-code
        /// picker automatically. This happens only when the commodity code has a non-empty code
        /// tree and the typed g33_3 value is not found in it. Example: g33_1 has two additional
        /// codes and g33_3 holds a value matching neither, so the picker opens.
        /// </summary>
        private void g33_3_LostFocus(object sender, RoutedEventArgs e)
        {
            if (lockFocusG33_3) return;
            var gtd = (BrokerDataClasses.GTD)DataSource.MainObject;

            if (gtd != null && gtd.gA.Date >= new DateTime(2018, 4, 1))
            {
                return;
            }

            DateTime dt = GTDService.GetDocumentDate(DataSource);
            var dic = (BrokerDataClasses.Spr.sprTnved)AppData.Dictionarys.GetDictionary(7, dt);

            var tnvedInfo = dic.GetTnvedRecByCode(g33_1.Text);

            if (tnvedInfo != null && tnvedInfo.DopCodesTree != null && tnvedInfo.DopCodesTree.Count > 0 && dic.GetTnvedDopCodeRec(g33_1.Text, g33_3.Text) == null)
            {
                linkDopCodes_Click(null, null);
            }
        }

        /// <summary>
        /// Refuses a text composition whose first character is not a digit. Only the first
        /// character of each composition is checked.
        /// </summary>
        private void g33_3_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && !char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }


        private void Classificator_Click(object sender, RoutedEventArgs e)
        {
            OpenClassificator();
        }

        /// <summary>
        /// Public entry to the restriction-sign selector. The cast needs MainObject to be a GTD,
        /// and Resolution 2 chooses the R2 selector window.
        /// </summary>
        public void OpenClassificator()
        {
            bool isR2 = ((BrokerDataClasses.GTD)DataSource.MainObject).Resolution == 2;
            if (isR2) OpenClassificatorResolutionTwo();
            else OpenClassificatorResolutionOne();
        }

        /// <summary>
        /// Opens modally over this control's window and edits the item's RestrictionSign. The
        /// CB_g33_2_2 combo then reflects the result through RestrictionSign_sum.
        /// </summary>
        private void OpenClassificatorResolutionOne()
        {
            CommonControls.RestrictionSignSelector signs = new CommonControls.RestrictionSignSelector(DataSource.RestrictionSign, false);
            signs.Owner = WindowHelper.GetWindow(this);
            signs.Goody = this.DataSource;
            signs.ShowDialog();
        }

        private void OpenClassificatorResolutionTwo()
        {
            var signs = new GTD.R2.G33Components.RestrictionSignSelectorR2(DataSource.RestrictionSign, true);
            signs.Owner = WindowHelper.GetWindow(this);
            signs.Goody = this.DataSource;
            signs.ShowDialog();
        }

        /// <summary>
        /// Edits G45a through the correction-type dialog. It throws for items that are not
        /// KDTKTSGoody, and shows a message for list items, whose G45a is set on the total item
        /// instead. The ShowDialog result is not checked, so GetResult is written to G45a however
        /// the dialog closes. When copy-to-all is ticked and the parent is a KDTKTS, the value is
        /// also copied to every item there.
        /// </summary>
        private void linkTypeCorrect_Click(object sender, RoutedEventArgs e)
        {
            KDTKTSGoody data = this.DataSource as KDTKTSGoody;
            if (data == null) throw new Exception("Объект не являеться KDTKTS. Broker.KDTKTS.eGoods.linkTypeCorrect_Click()");

            if (data.IsListGoodys)
            {
                MessageBox.Show("Данный товар находиться в списке.\nДля изменения графы 45а необходимо любо изменить данную графу \nна общем товаре для текущего списка, либо вывести данный товар из списка.");
                return;
            }

            KDTKTS_TypeOfCorections dlg = new KDTKTS_TypeOfCorections(data.G45a);
            dlg.ShowDialog();
            data.G45a = dlg.GetResult();

            bool? doMassiveOperations = dlg.CheckBox_copytoall.IsChecked;
            if (doMassiveOperations == true && data.MainObject is BrokerDataClasses.KDTKTS.KDTKTS)
            {
                ((BrokerDataClasses.KDTKTS.KDTKTS)data.MainObject).CopyG45aToAll(data.G45a);
            }
        }

        /// <summary>
        /// Backspace or Delete clears the whole g32_2 value to null; the two-way binding writes
        /// that null to the item. The key is not marked handled, so it is still processed by the
        /// editor.
        /// </summary>
        private void G32_2_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                (sender as ComboBoxEdit).EditValue = null;
            }
        }

        /// <summary>
        /// Public, so other code can open the g43 editor directly. The layer is offset 100 units
        /// left of canvas43 and focus starts in eCodeM.
        /// </summary>
        public void Open43()
        {
            var inst = new GTD.eG43();
            Binding b = new Binding("g43");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            inst.SetBinding(GTD.eG43.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas43) - 100, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas43) + 10,
              inst, g43_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(inst), inst.eCodeM);
        }

        /// <summary>
        /// Like canvas39, the second test compares the focused element's DataContext with g43_1,
        /// and opens only when no eG43 is active.
        /// </summary>
        private void canvas43_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack == false)
            {
                if (Keyboard.FocusedElement == link43)
                {
                    Open43();
                    return;
                }
                FrameworkElement el = (FrameworkElement)Keyboard.FocusedElement;
                if (el.DataContext == g43_1 && fLayerManager.ActiveLayer.GetType() != typeof(GTD.eG43))
                {
                    Open43();
                    return;
                }
            }
        }

        /// <summary>
        /// Goes through canvas43_GotKeyboardFocus, so the same focus and active-layer checks apply
        /// to a click.
        /// </summary>
        private void link43_Click(object sender, RoutedEventArgs e)
        {
            canvas43_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Opens the g31 editor directly at subsection 1.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Open31(1);
        }

        /// <summary>
        /// Fills g34b from the dictionary for the document date; success moves focus to g35.
        /// </summary>
        private void link34b_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(1, dt).Exec(DataSource.g34b, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g35);
            }
        }

    }
}
