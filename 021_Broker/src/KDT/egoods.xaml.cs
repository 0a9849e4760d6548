/*
 * Edits one goods item (GTDGoody) of a declaration in a WPF user control. Assigning DataSource
 * runs a static change callback, which subscribes to change events on the item, its g37 part and
 * its parent GTD, binds each editor to a property of the item or of its sub-objects, and then
 * gives a set of editors either the editable or the disabled style. Enter and F2 keys,
 * double-clicks and link clicks pass through OpenGraf and the canvas focus handlers, which open
 * detail editors as layers through LayerManager or show dictionary and modal dialogs. Several
 * openers choose a Resolution One or a Resolution Two view from the parent GTD's Resolution.
 * LayerManager must be assigned before any opener runs, because the openers read DoBack,
 * ActiveLayer, AddLayer and Owner from it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using Broker.GTD;
using Broker.GTD.R2.G33Components;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using BrokerDataClasses.VTS;
using CommonControl;
using RepoLibrary;
using BaseDict;
using Broker.SprDlg;
using DevExpress.Xpf.Editors;
using Sector.Core;


namespace Broker.KDT
{
    /// <summary>
    /// Interaction logic for egoods.xaml
    /// </summary>
    public partial class eGoods : UserControl
    {
        /// <summary>
        /// Matches the signature of UIElement.Focus, so data_PropertyChanged can queue a focus call
        /// through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate bool SetFocusDelegate();

#region fields
        /// <summary>
        /// Backing field for LayerManager; the openers use the field and the property
        /// interchangeably, and both refer to the same object.
        /// </summary>
        protected LayerManager fLayerManager;
        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set
            {
                fLayerManager = value;
            }
        }
#endregion
#region constructor
        /// <summary>
        /// After InitializeComponent, the G33PrintC setting decides which editor starts disabled:
        /// g33_2_2 when the setting is false, CB_g33_2_2 when it is true. DataSourceChnaged later
        /// resets CB_g33_2_2's style in both of its branches, so the constructor's choice holds for
        /// that editor only until a DataSource is assigned.
        /// </summary>
        public eGoods()
        {
            this.InitializeComponent();

            if (!AppData.Properties.G33Property.G33PrintC)
            {
                g33_2_2.Style = (Style)TryFindResource("GTDTextEditDisable");
            }
            else
            {
                this.CB_g33_2_2.Style = (Style)this.TryFindResource("GTDTextEditDisable");
            }
        }
#endregion
#region DataSource
        /// <summary>
        /// Registers DataSource as a dependency property of type GTDGoody, so each change of its
        /// value goes through DataSourceChnaged; WPF skips the callback when the new value equals
        /// the old one.
        /// </summary>
        static eGoods()
        {
            PropertyMetadata p = new PropertyMetadata(DataSourceChnaged);
            DataSourceProperty =
                DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.GTDGoody), typeof(eGoods), p);
        }
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Holds the control whose DataSource changed most recently; inside the type check a local
        /// of the same name is declared, so the bindings below go through that local.
        /// </summary>
        private static eGoods fThis;
        /// <summary>
        /// The steps run in this order: reject null or wrong-typed values, subscribe to change
        /// events, create the bindings, subscribe to the parent GTD, compute the TNVED
        /// instructions, apply styles, and finally call RefreshStateDopCode.
        /// </summary>
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            fThis = (eGoods)sender;
            // A null value throws, so DataSource cannot be cleared once it is set; a value of any
            // other type throws in the final else, with the type's full name in the message.
            if (e.NewValue == null)
                throw new Exception("eGoods.DataSource не может быть null.");
            if (e.NewValue is BrokerDataClasses.GTDGoody)
            {
                eGoods fThis = (eGoods)sender;
                BrokerDataClasses.GTDGoody xData = (BrokerDataClasses.GTDGoody)e.NewValue;
                // Removing before adding keeps the same handler from being registered twice when
                // the control is given the same item again; -= with a new delegate removes an
                // existing one that has the same target and method.
                xData.PropertyChanged -= new PropertyChangedEventHandler(fThis.data_PropertyChanged);
                xData.PropertyChanged += new PropertyChangedEventHandler(fThis.data_PropertyChanged);
                xData.g37.PropertyChanged -= new PropertyChangedEventHandler(fThis.g37_PropertyChanged);
                xData.g37.PropertyChanged += new PropertyChangedEventHandler(fThis.g37_PropertyChanged);
                Binding binding;

                // Report template 2 is fetched once and shared by the g31, g39, g40 and g44 text
                // boxes as their PrintTemplate.
                var assistTemplate = AppData.Report.GetTemplate(2);
                //g31
                binding = new Binding("StringValue");
                // The g31 text box is bound two-way to StringValue of the item's g31 object, and
                // it is given the shared print template, its component name and
                // PrintGTD.AddedText.
                binding.Source = xData.g31;
                binding.Mode = BindingMode.TwoWay;
                fThis.g31.PrintTemplate = assistTemplate;
                fThis.g31.ComponentName = "g31";
                fThis.g31.AddedText = PrintGTD.AddedText;
                fThis.g31.SetBinding(HLTextBox.TextProperty, binding);
                //g32--start-----------------------------------
                binding = new Binding("GoodyNum");
                // One-way binding: GoodyNum is shown in g32, and edits in the editor are never
                // written back to the item.
                binding.Source = xData;
                binding.Mode = BindingMode.OneWay;
                fThis.g32.SetBinding(TextEdit.EditValueProperty, binding);
                //g32--end-----------------------------------
                binding = new Binding("g32_2");
                // The g32_2 combo box is bound two-way to the item's g32_2 property.
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g32_2.SetBinding(ComboBoxEdit.EditValueProperty, binding);
                //g33--start-----------------------------------
                binding = new Binding("g33");
                // g33_1 edits the item's g33 property; when that property changes,
                // data_PropertyChanged moves focus to g33_3 and recomputes the instructions.
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g33_1.SetBinding(TextEdit.EditValueProperty, binding);
                //g33_3--start-----------------------------------
                binding = new Binding("TnvedDopCode");
                // g33_3 edits TnvedDopCode; g33_3_LostFocus checks the entered value against the
                // TNVED dictionary.
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g33_3.SetBinding(TextEdit.EditValueProperty, binding);
                //g33_3--end-----------------------------------
                // признак классификатора 
                binding = new Binding("g33_1_1");
                // The editor and property names are offset here: g33_2 edits g33_1_1, g33_2_2
                // edits g33_1_2, CB_g33_2_2 edits RestrictionSign, and g33_2_3 edits g33_1_3.
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g33_2.SetBinding(TextEdit.EditValueProperty, binding);

                // признак принадлежности к страте
                binding = new Binding("g33_1_2");
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g33_2_2.SetBinding(TextEdit.EditValueProperty, binding);

                // код ограничения
                binding = new Binding("RestrictionSign");
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.CB_g33_2_2.SetBinding(TextEdit.EditValueProperty, binding);

                // код организации
                binding = new Binding("g33_1_3");
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g33_2_3.SetBinding(TextEdit.EditValueProperty, binding);

                //g33--end-----------------------------------

                //g34--start-----------------------------------
                binding = new Binding("Code");
                // g34 edits Code of the item's g34 object, the same object that link34_Click
                // passes to the Payments dictionary.
                binding.Source = xData.g34;
                binding.Mode = BindingMode.TwoWay;
                fThis.g34.SetBinding(TextEdit.EditValueProperty, binding);
                //g34--end-----------------------------------

                //g35--start-----------------------------------
                binding = new Binding("g35");
                // The g35 numeric editor is bound two-way to the item's g35 property.
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g35.SetBinding(NumericEdit.EditValueProperty, binding);
                //g35--end-----------------------------------

                binding = new Binding("Code");
                // The four g36 editors bind Code of Duty, NDS, Excise and Tax; the control names
                // differ from the property names, since g36_Excis maps to Excise and g36_Sbor maps
                // to Tax.
                binding.Source = xData.g36.Duty;
                binding.Mode = BindingMode.TwoWay;
                fThis.g36_Duty.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("Code");
                binding.Source = xData.g36.NDS;
                binding.Mode = BindingMode.TwoWay;
                fThis.g36_NDS.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("Code");
                binding.Source = xData.g36.Excise;
                binding.Mode = BindingMode.TwoWay;
                fThis.g36_Excis.SetBinding(TextEdit.EditValueProperty, binding);
                binding = new Binding("Code");
                binding.Source = xData.g36.Tax;
                binding.Mode = BindingMode.TwoWay;
                fThis.g36_Sbor.SetBinding(TextEdit.EditValueProperty, binding);

                // g37 начало
                binding = new Binding("RegimeCode");
                // This line requires MainObject to be a GTD, because the direct cast throws
                // InvalidCastException for any other type. The binding is one-way, so g37_1 only
                // displays the regime code.
                binding.Source = ((BrokerDataClasses.GTD)xData.MainObject).Regime;
                binding.Mode = BindingMode.OneWay;
                fThis.g37_1.SetBinding(TextEdit.EditValueProperty, binding);

                // Changes to G37_2 also raise g37_PropertyChanged, which can open the
                // StoimSyrWindow dialog.
                binding = new Binding("G37_2");
                binding.Source = xData.g37;
                binding.Mode = BindingMode.TwoWay;
                fThis.g37_2.SetBinding(TextEdit.EditValueProperty, binding);

                // The g37_3 editor is bound two-way to G37_3 of the item's g37 object.
                binding = new Binding("G37_3");
                binding.Source = xData.g37;
                binding.Mode = BindingMode.TwoWay;
                fThis.g37_3.SetBinding(TextEdit.EditValueProperty, binding);

                //g37 конец

                binding = new Binding("g38");
                // g38 is bound two-way to the item's g38 property, and g38_2 is bound the same way
                // below.
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g38.SetBinding(NumericEdit.EditValueProperty, binding);

                binding = new Binding("g38_2");
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g38_2.SetBinding(NumericEdit.EditValueProperty, binding);
                //g39--start-----------------------------------
                binding = new Binding("StringValue");
                // Configured the same way as g31, against the item's g39 object.
                binding.Source = xData.g39;
                binding.Mode = BindingMode.TwoWay;
                fThis.g39.PrintTemplate = assistTemplate;
                fThis.g39.ComponentName = "g39";
                fThis.g39.AddedText = PrintGTD.AddedText;
                fThis.g39.SetBinding(HLTextBox.TextProperty, binding);

                //g39--end-----------------------------------

                //g40--start-----------------------------------
                binding = new Binding("StringValue");
                // Configured the same way as g31, against the item's g40 object.
                binding.Source = xData.g40;
                binding.Mode = BindingMode.TwoWay;
                fThis.g40.PrintTemplate = assistTemplate;
                fThis.g40.ComponentName = "g40";
                fThis.g40.AddedText = PrintGTD.AddedText;
                fThis.g40.SetBinding(HLTextBox.TextProperty, binding);
                //g40--end-----------------------------------

                //g41--start-----------------------------------
                binding = new Binding("CountValue");
                // g41_1 edits CountValue two-way, while g41_2 only displays Code of g41.Name.
                binding.Source = xData.g41;
                binding.Mode = BindingMode.TwoWay;
                fThis.g41_1.SetBinding(NumericEdit.EditValueProperty, binding);
                binding = new Binding("Code");
                binding.Source = xData.g41.Name;
                binding.Mode = BindingMode.OneWay;
                fThis.g41_2.SetBinding(TextEdit.EditValueProperty, binding);
                //g41--end-----------------------------------

                //g42--start-----------------------------------
                binding = new Binding("Count");
                // The g42 numeric editor is bound two-way to Count of the item's g42 object.
                binding.Source = xData.g42;
                binding.Mode = BindingMode.TwoWay;
                fThis.g42.SetBinding(NumericEdit.EditValueProperty, binding);
                xData.PropertyChanged += fThis.G42_PropertyChanged;
                // Applies the strikethrough for the current g42GratisDelivery value right away,
                // before any change event arrives; the handler ignores its sender, so passing null
                // is harmless.
                fThis.G42_PropertyChanged(null, new PropertyChangedEventArgs("g42GratisDelivery"));
                //g42--end-----------------------------------

                //g43--start-----------------------------------
                binding = new Binding("CodePlase");
                // g43_1 and g43_2 edit CodePlase and CodeR of the item's g43 object.
                binding.Source = xData.g43;
                binding.Mode = BindingMode.TwoWay;
                fThis.g43_1.SetBinding(NumericEdit.EditValueProperty, binding);
                binding = new Binding("CodeR");
                binding.Source = xData.g43;
                binding.Mode = BindingMode.TwoWay;
                fThis.g43_2.SetBinding(NumericEdit.EditValueProperty, binding);
                //g43--end-----------------------------------

                //g44--start-----------------------------------
                binding = new Binding("StringValue");
                // One-way binding: the g44 box only displays the value, and editing happens in the
                // layer that Open44 opens.
                binding.Source = xData.g44;
                binding.Mode = BindingMode.OneWay;
                fThis.g44.PrintTemplate = assistTemplate;
                fThis.g44.ComponentName = "g44";
                fThis.g44.AddedText = PrintGTD.AddedText;
                fThis.g44.SetBinding(HLTextBox.TextProperty, binding);
                //g44--end-----------------------------------
                //g45--start-----------------------------------
                binding = new Binding("g45");
                // g45 and g46 are numeric editors bound two-way to the item properties of the same
                // names.
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g45.SetBinding(NumericEdit.EditValueProperty, binding);
                //g45--end-----------------------------------
                //g46--start-----------------------------------
                binding = new Binding("g46");
                binding.Source = xData;
                binding.Mode = BindingMode.TwoWay;
                fThis.g46.SetBinding(NumericEdit.EditValueProperty, binding);
                //g46--end-----------------------------------

                if (((SaveObject)xData).MainObject is BrokerDataClasses.GTD)
                {
                    // When MainObject is a GTD, the control listens for its Regime and
                    // DateCalculate changes; removing the handler first prevents it from being
                    // added twice.
                    BrokerDataClasses.GTD gtd = (BrokerDataClasses.GTD)((SaveObject)xData).MainObject;
                    gtd.PropertyChanged -= fThis.gtd_PropertyChanged;
                    gtd.PropertyChanged += fThis.gtd_PropertyChanged;
                }
                // Computes the instructions for the current item now, so the button's visibility
                // is correct before any change event arrives.
                fThis.UpdateTnvedInstructions(xData);

                // List items and total items get the disabled style, and CB_g33_2_2 is also
                // disabled; all other items get the normal style and an enabled combo box. Both
                // branches set the same eleven editors, so moving from a list item to an ordinary
                // item restores them all. If the resource found is not a Style, none of the styles
                // are changed.
                if (xData.IsListGoodys || xData.IsTotalGoody)
                {
                    object value = fThis.FindResource("GTDTextEditDisable");
                    if (value != null && value is Style)
                    {
                        fThis.g33_1.Style = (Style)value;
                        fThis.g33_2.Style = (Style)value;
                        fThis.g33_3.Style = (Style)value;

                        fThis.CB_g33_2_2.Style = (Style)value;
                        fThis.CB_g33_2_2.IsEnabled = false;

                        fThis.g33_2_3.Style = (Style)value;
                        fThis.g34.Style = (Style)value;
                        fThis.g36_Sbor.Style = (Style)value;
                        fThis.g36_Duty.Style = (Style)value;
                        fThis.g36_Excis.Style = (Style)value;
                        fThis.g36_NDS.Style = (Style)value;
                        fThis.g37_2.Style = (Style)value;
                    }
                }
                else
                {
                    object value = fThis.FindResource("GTDTextEdit");
                    if (value != null && value is Style)
                    {
                        fThis.g33_1.Style = (Style)value;
                        fThis.g33_2.Style = (Style)value;
                        fThis.g33_3.Style = (Style)value;

                        fThis.CB_g33_2_2.Style = (Style)value;
                        fThis.CB_g33_2_2.IsEnabled = true;

                        fThis.g33_2_3.Style = (Style)value;
                        fThis.g34.Style = (Style)value;
                        fThis.g36_Sbor.Style = (Style)value;
                        fThis.g36_Duty.Style = (Style)value;
                        fThis.g36_Excis.Style = (Style)value;
                        fThis.g36_NDS.Style = (Style)value;
                        fThis.g37_2.Style = (Style)value;
                    }
                }

                fThis.RefreshStateDopCode();
            }
            else
                throw new Exception("eGoods.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// A change of the parent GTD's Regime or DateCalculate recomputes the TNVED instructions
        /// for the current item.
        /// </summary>
        private void gtd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == "Regime") || (e.PropertyName == "DateCalculate"))
                UpdateTnvedInstructions(this.DataSource);
        }

        /// <summary>
        /// When today is on or after TransitionPeriodDateSprG31, the instructions are computed from
        /// g31; otherwise they are set to the empty string. Only the dates are compared, so the
        /// time of day does not matter. The instructions button is visible only when the resulting
        /// text is non-empty. For example, if the transition date is tomorrow, the text becomes ""
        /// and the button is Collapsed.
        /// </summary>
        private void UpdateTnvedInstructions(BrokerDataClasses.GTDGoody data)
        {
            if (data != null)
            {
                if (AppData.Properties.TransitionPeriodProperty.TransitionPeriodDateSprG31.Date <= DateTime.Now.Date)
                {
                    TnvedInstructions ins = new TnvedInstructions();
                    data.g31.TnvedInstructions = ins.GetInstructions(data.g31);
                }
                else data.g31.TnvedInstructions = "";
            }
            this.bTnvedInstructions.Visibility = string.IsNullOrEmpty(data.g31.TnvedInstructions) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Does nothing when the parent GTD has DontShowStoimSir set. Otherwise, a change of G37_2
        /// to "21" while G37_1 is "40" opens a modal StoimSyrWindow filled from g31.StoimSyr. For
        /// example, G37_1 "40" with G37_2 "21" opens the dialog, but G37_1 "10" with G37_2 "21"
        /// does not.
        /// </summary>
        private void g37_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.DataSource.MainObject is BrokerDataClasses.GTD)
            {
                if (((BrokerDataClasses.GTD)this.DataSource.MainObject).DontShowStoimSir)
                    return;
            }
            if (e.PropertyName == "G37_2")
            {
                if (this.DataSource.g37.G37_2 == "21" && this.DataSource.g37.G37_1 == "40")
                {
                    Broker.GTD.StoimSyrWindow w = new StoimSyrWindow(this.DataSource.g31.StoimSyr)
                                                      {Owner = this.LayerManager.Owner};
                    bool? dialogResult = w.ShowDialog();
                    // Only a true dialog result writes the value back; cancelling or closing the
                    // window leaves StoimSyr unchanged.
                    if (dialogResult == true)
                        this.DataSource.g31.StoimSyr = w.StoimSyr;
                }
            }
        }

        /// <summary>
        /// Strikes through the g42 text while g42GratisDelivery is true; assigning null removes the
        /// decoration when it is false.
        /// </summary>
        private void G42_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "g42GratisDelivery")
                this.g42.TextDecorations = this.DataSource.g42GratisDelivery ? TextDecorations.Strikethrough : null;
        }

        /// <summary>
        /// A change of DopCodeExists calls RefreshStateDopCode. A change of g33 queues focus to
        /// g33_3 through the Dispatcher, so the focus call runs after the current change
        /// notification and after UpdateTnvedInstructions has finished.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DopCodeExists")
                RefreshStateDopCode();
            else if (e.PropertyName == "g33")
            {
                Dispatcher.BeginInvoke(new eGoods.SetFocusDelegate(g33_3.Focus), null);
                UpdateTnvedInstructions(this.DataSource);
            }
        }

        private void RefreshStateDopCode()
        {
        }
#endregion
        /// <summary>
        /// The CLR wrapper for the dependency property; the getter uses 'as', so it returns null
        /// until a value is assigned.
        /// </summary>
        public GTDGoody DataSource
        {
            get { return GetValue(DataSourceProperty) as GTDGoody; }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// The control's own change notification, raised through DoPropertyChange; in this class it
        /// is raised only for "GoodyCount".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void DoPropertyChange(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Any change to the list, whether an add, a remove or a reset, is reported as a change of
        /// GoodyCount.
        /// </summary>
        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            DoPropertyChange("GoodyCount");
        }

        /// <summary>
        /// Enter on g33_1 moves focus to g33_3 while lockFocusG33_3 is set, so a g33_3_LostFocus
        /// raised during that call returns early. That branch leaves the key unhandled. Enter on
        /// g33_3 jumps to g31, and Enter on any other editor moves to the next element in tab
        /// order. F2 opens the detail editor for the sender through OpenGraf.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (sender == g33_1)
                {
                    lockFocusG33_3 = true;
                    g33_3.Focus();
                    lockFocusG33_3 = false;
                }
                else if (sender == g33_3)
                {
                    g31.Focus();
                    e.Handled = true;
                }
                else
                {
                    (e.OriginalSource as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.F2)
                OpenGraf(sender);
        }

        /// <summary>
        /// Opens the TNVED tree for the document date with MinLength 10, preselecting the code
        /// typed in g33_1; on a true result, focus moves to g33_2. The method is async void, so a
        /// caller such as OpenGraf returns before the dialog finishes.
        /// </summary>
        private async void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var dict = AppData.Dictionarys.GetDictionary((int)KindDictionary.Tnved, date);
            var window = dict.NewWindow();
            (window as dlgTnvedTree).MinLength = 10;
            (window as dlgTnvedTree).CodeToSelect = g33_1.Text;
            bool res = await dict.ExecWindowed(DataSource, window);

            if (res == true)
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g33_2);
            }
        }

        /// <summary>
        /// Runs the Payments dictionary for the document date against the item's g34 object; on
        /// success, focus moves to g35.
        /// </summary>
        private void link34_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var dict = AppData.Dictionarys.GetDictionary((int)KindDictionary.Payments, date);
            if (dict.Exec(DataSource.g34, null))
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g35);
        }

        /// <summary>
        /// Opens the g31 layer only when LayerManager is not in DoBack and the active layer is not
        /// already an eG31. The editor is bound OneTime to DataSource.g31, so it keeps the object
        /// it was given even if DataSource changes later. The layer is placed 10 px right of and
        /// below canvas31, offset by this control's Canvas top; for example, a left of 50, a
        /// control top of 100 and a canvas top of 30 give the point (60, 140).
        /// </summary>
        private void Open31(int razdel = 0)
        {
            if (!LayerManager.DoBack && LayerManager.ActiveLayer.GetType() != typeof(eG31))
            {
                eG31 eg31 = new eG31();
                Binding b = new Binding("g31");
                b.Source = DataSource;
                b.Mode = BindingMode.OneTime;
                eg31.SetBinding(eG31.DataSourceProperty, b);
                fLayerManager.AddLayer((int)Canvas.GetLeft(canvas31) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas31) + 10, eg31, g31);

                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg31), eg31.eGoodsGroupDescription);

                // razdel selects an opening subsection: 1 and 3 to 6 call the matching focus
                // handlers, 2 calls Open31_2(0), 21 to 23 call Open31_2(1) to Open31_2(3), and 0
                // or any other value only focuses the group description.
                switch (razdel)
                {
                    case 1:
                        eg31.canvas31_1_GotKeyboardFocus(null, null);
                        break;
                    case 2:
                        eg31.Open31_2(0);
                        break;
                    case 3:
                        eg31.canvas31_3_GotKeyboardFocus(null, null);
                        break;
                    case 4:
                        eg31.canvas31_4_GotKeyboardFocus(null, null);
                        break;
                    case 5:
                        eg31.canvas31_5_GotKeyboardFocus(null, null);
                        break;
                    case 6:
                        eg31.canvas31_6_GotKeyboardFocus(null, null);
                        break;
                    case 21:
                        eg31.Open31_2(1);
                        break;
                    case 22:
                        eg31.Open31_2(2);
                        break;
                    case 23:
                        eg31.Open31_2(3);
                        break;
                }
            }
        }
        /// <summary>
        /// Reads Keyboard.FocusedElement rather than its arguments, so calls with null arguments
        /// from link31_Click or OpenGraf open the layer only when focus is on link31, or on g31
        /// while no eG31 layer is active.
        /// </summary>
        private void canvas31_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (LayerManager != null && !LayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link31)
                    Open31(0);
                else
                {
                    FrameworkElement c = (FrameworkElement)Keyboard.FocusedElement;
                    if (c == g31 && fLayerManager.ActiveLayer.GetType() != typeof(eG31))
                        Open31();
                }
            }
        }

        private void link31_Click(object sender, RoutedEventArgs e)
        {
            canvas31_GotKeyboardFocus(null, null);
        }
#region g31
        /// <summary>
        /// Maps the editor that received F2 or a double-click to its opener: g31, g39, g40 and g44
        /// go to their canvas handlers, g33_1 to the TNVED tree, g34 to Payments, any g36 editor to
        /// Open36, and any g37 editor to the Koef40 dictionary. Any other sender does nothing.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == g31)
                canvas31_GotKeyboardFocus(null, null);
            else if (sender == g33_1)
                Hyperlink_Click(null, null);
            else if (sender == g34)
                link34_Click(null, null);
            else if (sender == g36_Sbor || sender == g36_NDS || sender == g36_Excis || sender == g36_Duty)
                link36_Click(null, null);
            else if (sender == g37_3 || sender == g37_2 || sender == g37_1)
                linkG37_Click(null, null);
            else if (sender == g39)
                link39_Click(null, null);
            else if (sender == g40)
                canvas40_GotKeyboardFocus(null, null);
            else if (sender == g44)
                canvas44_GotKeyboardFocus(null, null);
        }
#endregion
        /// <summary>
        /// A GTD with Resolution Two gets the R2 view; any other case, including a MainObject that
        /// is not a GTD, gets the Resolution One editor.
        /// </summary>
        private void Open40()
        {
            var gtd = this.DataSource.MainObject as BrokerDataClasses.GTD;
            if (gtd != null && gtd.Resolution == BrokerDataClasses.GTD.ResolutionCodes.Two)
            {
                this.OpenG40ResolutionTwo();
                return;
            }
            this.OpenG40ResolutionOne();
        }

        /// <summary>
        /// The eG40 editor is bound OneTime to the item's g40 object and placed 200 px left of
        /// canvas40 and 10 px below it.
        /// </summary>
        private void OpenG40ResolutionOne()
        {
            eG40 eg40 = new eG40();
            Binding b = new Binding("g40");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            eg40.SetBinding(eG40.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas40) - 200, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas40) + 10, eg40, g40);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg40), eg40.DefaultElement);
        }

        /// <summary>
        /// The R2 view model is built directly around DataSource.g40 instead of through a binding,
        /// and the view uses the same position as the Resolution One editor.
        /// </summary>
        private void OpenG40ResolutionTwo()
        {
            var r2ViewModel = new Broker.GTD.R2.G40Components.ViewModels.eG40_R2ViewModel(this.DataSource.g40);
            var r2View = new Broker.GTD.R2.G40Components.eG40_r2(r2ViewModel);
            this.fLayerManager.AddLayer((int)Canvas.GetLeft(this.canvas40) - 200, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(this.canvas40) + 10, r2View, this.g40);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(r2View), r2View.DefaultElement);
        }

        /// <summary>
        /// Opens the g40 editor when focus is on link40. When focus is on g40, it opens only if no
        /// eG40 layer is active and g37_2 does not read "00"; that "00" check does not apply to the
        /// link40 path.
        /// </summary>
        private void canvas40_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link40)
                    Open40();
                else
                {
                    FrameworkElement c = (FrameworkElement)Keyboard.FocusedElement;
                    if (c == g40 && fLayerManager.ActiveLayer.GetType() != typeof(eG40) && g37_2.Text != "00")
                        Open40();
                }
            }
        }

        private void link40_Click(object sender, RoutedEventArgs e)
        {
            canvas40_GotKeyboardFocus(null, null);
        }
#region 36
        /// <summary>
        /// Unlike the other openers, this one does not check DoBack or the active layer. The eG36
        /// editor is placed using canvas34's left and canvas36's top, and focus goes to its eSbor
        /// field.
        /// </summary>
        private void Open36()
        {
            eG36 l = new eG36();
            Binding b = new Binding("g36");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            l.SetBinding(eG36.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas34) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas36) + 10, l, g36_NDS);

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(l), l.eSbor);
        }
        private void canvas36_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }
        private void link36_Click(object sender, RoutedEventArgs e)
        {
            Open36();
        }
#endregion
#region 37
        /// <summary>
        /// Runs the Koef40 dictionary for the document date against the item's g37 object; on
        /// success, focus moves to g38.
        /// </summary>
        private void linkG37_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var dict = AppData.Dictionarys.GetDictionary((int)KindDictionary.Koef40, date);
            if (dict.Exec(DataSource.g37, null))
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g38);
        }
#endregion
#region 39
        /// <summary>
        /// Delegates to the focus handler, so the g39 layer opens only when focus is on link39 or
        /// on an element whose data context is g39.
        /// </summary>
        private void link39_Click(object sender, RoutedEventArgs e)
        {
            canvas39_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// The eG39 editor is bound OneTime to the item's g39 object and placed 100 px left of
        /// canvas37, level with canvas39; focus goes to eOstCurrency.
        /// </summary>
        private void Open39()
        {
            eG39 a = new eG39();
            Binding b = new Binding("g39");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            a.SetBinding(eG39.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas37) - 100, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas39) + 10, a, g39);

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(a), a.eOstCurrency);

        }
        /// <summary>
        /// Without braces, the else pairs with the inner if, so both branches run only when DoBack
        /// is false. This handler compares the focused element's DataContext with g39, whereas the
        /// other canvas handlers compare the element itself.
        /// </summary>
        private void canvas39_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
                if (Keyboard.FocusedElement == link39)
                    Open39();
                else
                {
                    FrameworkElement c = (FrameworkElement)Keyboard.FocusedElement;
                    if (c.DataContext == g39 && fLayerManager.ActiveLayer.GetType() != typeof(eG39))
                        Open39();
                }
        }
#endregion
#region 44
        /// <summary>
        /// A double-click on g44 opens its editor through OpenGraf, the same route that F2 takes.
        /// </summary>
        void g44_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }
        /// <summary>
        /// A GTD with Resolution Two gets the R2 view; any other case, including a MainObject that
        /// is not a GTD, gets the Resolution One editor.
        /// </summary>
        private void Open44()
        {
            BrokerDataClasses.GTD gtd = this.DataSource.MainObject as BrokerDataClasses.GTD;
            if (gtd != null && gtd.Resolution == BrokerDataClasses.GTD.ResolutionCodes.Two)
            {
                this.OpenG44ResolutionTwo();
                return;
            }
            this.OpenG44ResolutionOne();
        }

        /// <summary>
        /// The eG44_ editor is bound OneTime to the item's g44 object and placed 10 px right of and
        /// below canvas44; focus goes to ePresentedDocumentModeCode.
        /// </summary>
        private void OpenG44ResolutionOne()
        {
            eG44_ eg44_ = new eG44_();
            Binding b = new Binding("g44");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            eg44_.SetBinding(eG44_.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas44) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas44) + 10, eg44_, g44);

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg44_), eg44_.ePresentedDocumentModeCode);
        }

        /// <summary>
        /// Uses the same binding, position and initial focus field name as the Resolution One
        /// editor, but with the R2 view type.
        /// </summary>
        private void OpenG44ResolutionTwo()
        {
            Broker.GTD.R2.G44Components.eG44_R2 r2G44View = new Broker.GTD.R2.G44Components.eG44_R2();
            Binding b = new Binding("g44");
            b.Source = DataSource;
            b.Mode = BindingMode.OneTime;
            r2G44View.SetBinding(Broker.GTD.R2.G44Components.eG44_R2.DataSourceProperty, b);

            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas44) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas44) + 10, r2G44View, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(r2G44View), r2G44View.ePresentedDocumentModeCode);
        }

        /// <summary>
        /// Checks against both the eG44_ and the eG44_R2 layer types, so neither view is opened a
        /// second time while either one is active.
        /// </summary>
        private void canvas44_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
                if (Keyboard.FocusedElement == link44)
                    Open44();
                else
                {
                    FrameworkElement c = (FrameworkElement)Keyboard.FocusedElement;
                    if (c == g44 && fLayerManager.ActiveLayer.GetType() != typeof(eG44_) && fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G44Components.eG44_R2))
                        Open44();
                }
        }

        #endregion
        /// <summary>
        /// A double-click on g39 opens its editor through OpenGraf.
        /// </summary>
        void g39_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }

        /// <summary>
        /// Delegates to the focus handler, which opens the layer only when focus is on link44 or on
        /// g44.
        /// </summary>
        private void link44_Click(object sender, RoutedEventArgs e)
        {
            canvas44_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Set only by ClassKeyUp, around its g33_3.Focus() call, to suppress the dictionary check
        /// in g33_3_LostFocus.
        /// </summary>
        private bool lockFocusG33_3 = false;
        /// <summary>
        /// Looks up the TNVED record for the g33_1 text at the document date. If the record has
        /// extra codes, a modal selection dialog opens, and on OK the selected row is assigned into
        /// the item. If there is no record, or the record has no extra-code tree, the user sees an
        /// informational message instead.
        /// </summary>
        private void linkDopCodes_Click(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var tnved = AppData.Dictionarys.GetDictionary((int)KindDictionary.Tnved, date) as sprTnved;
            sprTnvedTree item = tnved.GetTnvedRecByCode(g33_1.Text);
            if (item != null)
            {
                if (item.DopCodesTree != null)
                {
                    DlgTnvedDopCodes dlg = new DlgTnvedDopCodes(g33_1.Text, item.DopCodesTree);
                    dlg.Owner = this.LayerManager.Owner;
                    if (dlg.ShowDialog() == true)
                        DataSource.Assign(dlg.SelectedRow);
                }
                else
                    MessageBox.Show("Для выбранного кода ТНВЭД не найдены дополнительные коды!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
                MessageBox.Show("Выберите код ТНВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Unless the lock is set, it opens the extra-code dialog when the code in g33_1 has a
        /// non-empty extra-code tree and the g33_3 text is not one of those codes. For example, an
        /// empty or unknown g33_3 opens the dialog. A code without a tree does nothing here and
        /// shows no message, because the guard tests the tree before calling the click handler.
        /// </summary>
        private void g33_3_LostFocus(object sender, RoutedEventArgs e)
        {
            if (lockFocusG33_3)
                return;
            var date = GTDService.GetDocumentDate(DataSource);
            var tnved = AppData.Dictionarys.GetDictionary((int)KindDictionary.Tnved, date) as sprTnved;
            sprTnvedTree item = tnved.GetTnvedRecByCode(g33_1.Text);
            if (item != null && item.DopCodesTree != null && item.DopCodesTree.Count > 0 &&
                tnved.GetTnvedDopCodeRec(g33_1.Text, g33_3.Text) == null)
                linkDopCodes_Click(null, null);
        }

        /// <summary>
        /// Blocks text input whose first character is not a digit; only that first character is
        /// tested, so a multi-character composition that starts with a digit is accepted.
        /// </summary>
        private void g33_3_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && !char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        private void Classificator_Click(object sender, RoutedEventArgs e)
        {
            OpenClassificator();
        }

        /// <summary>
        /// Casts MainObject straight to GTD, so a non-GTD parent throws here, unlike Open40 and
        /// Open44, which fall back to Resolution One. A Resolution Two parent gets
        /// RestrictionSignSelectorR2 with the flag true; otherwise RestrictionSignSelector opens
        /// with the flag false.
        /// </summary>
        public void OpenClassificator()
        {
            var resolution = ((BrokerDataClasses.GTD)this.DataSource.MainObject).Resolution == BrokerDataClasses.GTD.ResolutionCodes.Two;
            if (resolution)
            {
                this.OpenClassificatorResolutionTwo();
                return;
            }

            this.OpenClassificatorResolutionOne();
        }

        /// <summary>
        /// The owner comes from WindowHelper.GetWindow rather than LayerManager.Owner; the dialog
        /// result is ignored, and this method writes nothing back itself.
        /// </summary>
        private void OpenClassificatorResolutionOne()
        {
            var w = new Broker.CommonControls.RestrictionSignSelector(DataSource.RestrictionSign, false)
                        {Owner = WindowHelper.GetWindow(this), Goody = DataSource};
            w.ShowDialog();
        }

        private void OpenClassificatorResolutionTwo()
        {
            var w = new Broker.GTD.R2.G33Components.RestrictionSignSelectorR2(this.DataSource.RestrictionSign, true)
                        {Owner = WindowHelper.GetWindow(this), Goody = DataSource};
            w.ShowDialog();
        }

        /// <summary>
        /// Backspace or Delete clears the combo box's EditValue to null; the key is not marked
        /// handled, so the editor also receives it.
        /// </summary>
        private void ComboBoxEdit1_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                    (sender as ComboBoxEdit).EditValue = null;
            }
        }

        /// <summary>
        /// Opens the g31 layer and jumps straight to subsection 1.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Open31(1);
        }
    }
}
