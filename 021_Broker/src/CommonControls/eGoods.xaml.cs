/*
 * Provides the editor for one goods item of a declaration form, supplied through the DataSource
 * dependency property as a GTDGoody. When DataSource is assigned, the change callback binds every
 * field editor to the item and its sub-objects. It also subscribes to change events on the item,
 * on its g37 part and on the owning GTD, so that the regulation highlight, the instruction button
 * and the read-only state of the extra code follow later edits. Link clicks, F2, double clicks and
 * keyboard focus open detail layers through LayerManager or pick values from dictionary dialogs,
 * and a Resolution of 2 on the GTD selects the alternate editors. Marking data for the barcode
 * field is held in an in-memory model and saved back into the item as newline-separated text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BaseDict;
using Broker.GTD;
using Broker.GTD.R2.G33Components;
using Broker.GTD.R2.G33Components.ViewModels;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using Broker.GTD.R2.G44Components;
using CommonControl;
using DevExpress.Xpf.Editors;
using RepoLibrary;
using MessageBox = System.Windows.MessageBox;
using Broker.SprDlg;
using TextDecorations = System.Windows.TextDecorations;
using Sector.Core;
using STS.Info;

namespace Broker.CommonControls
{
    using GTD = BrokerDataClasses.GTD;

    /// <summary>
    ///     Interaction logic for eGoods.xaml
    /// </summary>
    public partial class eGoods : UserControl
    {
        /// <summary>
        /// Backing field that the Open*, OpenG* and canvas*_GotKeyboardFocus methods use directly.
        /// It must be assigned before any of them runs, because they dereference it without a null
        /// check.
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

        /// <summary>
        /// In-memory marking model for the barcode field. InitializeG33_3Marking rebuilds it from
        /// the current item on every DataSource change, and the R2 editor writes edits back through
        /// the SaveG33_3Marking callback.
        /// </summary>
        Broker.GTD.R2.G33Components.Models.G33_3Marking _g33_3Marking;

        /// <summary>
        /// Set to true only for the duration of the g33_3.Focus() call that ClassKeyUp makes when
        /// Enter is pressed in g33_1.
        /// </summary>
        private bool lockFocusG33_3;

        /// <summary>
        /// The change callback DataSourceChnaged does all the wiring. WPF calls it only when the
        /// effective value actually changes, so assigning the same item again does not rebind
        /// anything.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
       DependencyProperty.Register("DataSource", typeof(GTDGoody), typeof(eGoods), new PropertyMetadata(DataSourceChnaged));

        /// <summary>
        /// Matches the signature of UIElement.Focus, which takes no arguments and returns bool.
        /// This lets a Focus call be queued through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate bool SetFocusDelegate();

        /// <summary>
        /// Builds only the XAML tree. No field is bound to data until DataSource is assigned.
        /// </summary>
        public eGoods()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Starts the "BtnShine" storyboard to highlight the regulation button. The
        /// ResourceDictionary indexer returns null for a missing key, so the null check keeps a
        /// missing resource from throwing.
        /// </summary>
        private void ShineBtn()
        {
            Storyboard sb = (Storyboard)Resources["BtnShine"];
            if (sb != null)
            {
                sb.Begin();
            }
        }

        /// <summary>
        /// Stops the same "BtnShine" storyboard that ShineBtn starts.
        /// </summary>
        private void StopShineBtn()
        {
            Storyboard sb = (Storyboard)Resources["BtnShine"];
            if (sb != null)
            {
                sb.Stop();
            }
        }

        /// <summary>
        /// Looks up non-tariff regulation records for the item's commodity code g33, the regime
        /// direction and code, and the calculation date. It shines the button when at least one
        /// record exists and stops it otherwise. An empty g33 stops the animation without running a
        /// query. When DataSource is null or MainObject is not a GTD, nothing changes and the
        /// animation keeps its previous state.
        /// </summary>
        private void CheckShineBtn()
        {
            if (DataSource != null)
            {
                GTD gtd = DataSource.MainObject as GTD;
                if (gtd != null)
                {
                    if (!String.IsNullOrEmpty(DataSource.g33))
                    {
                        var sw = Stopwatch.StartNew();
                        // Export maps to 1 and every other direction to 2. A null RegimeCode is
                        // passed as an empty string so the query never receives null.
                        var records = NonTarifRegulation.SelectNR(gtd.Regime.Direction == Direction.export ? 1 : 2, gtd.Regime.RegimeCode ?? "", DataSource.g33, gtd.DateCalculate, false);
                        sw.Stop();
                        // Logs the lookup time in milliseconds together with the code, for example
                        // "NR_SHINE_MS=35; tnved=8471300000".
                        GTDService.Logger.GetLogger().LogText($"NR_SHINE_MS={sw.ElapsedMilliseconds}; tnved={DataSource.g33}");

                        // Any non-empty result counts. One record shines the button just as a
                        // hundred would.
                        if (records.Count > 0)
                        {
                            ShineBtn();
                        }
                        else
                        {
                            StopShineBtn();
                        }
                    }
                    else
                    {
                        StopShineBtn();
                    }
                }
            }
        }

        /// <summary>
        /// Handler on the owning GTD. It reacts only to Regime and DateCalculate, because both are
        /// inputs to the regulation query in CheckShineBtn. After that it sets the read-only state
        /// of the extra-code field g33_3 from the declaration date gA.Date.
        /// </summary>
        private void gtd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Regime" || e.PropertyName == "DateCalculate")
            {
                CheckShineBtn();
                UpdateTnvedInstructions(DataSource);

                //Bug95096
                GTD gtd = sender as GTD;
                if (gtd != null)
                {
                    // For a declaration dated on or after the fixed cutoff, g33_3 becomes
                    // read-only and gets the disabled style. For an earlier date it becomes
                    // editable again with the normal style. TryFindResource returns null for a
                    // missing key, and assigning null clears the style.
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
        /// Handler on the item itself. A new commodity code g33 changes both the regulation lookup
        /// and the instruction text, so both are refreshed.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "g33")
            {
                CheckShineBtn();
                UpdateTnvedInstructions(DataSource);
            }
        }

        /// <summary>
        /// Runs after WPF has already stored the new value, so DataSource returns the new item
        /// inside this method. A null value or any type other than GTDGoody throws. For a valid
        /// item it detaches the previous item's handlers, refreshes the highlight, subscribes to
        /// change events, creates all bindings, rebuilds the marking model, refreshes the
        /// instructions, and finally picks editor styles by the item kind.
        /// </summary>
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Rejecting null means a binding or caller can never clear DataSource. Every handler
            // in the class relies on DataSource being set once the control has received an item.
            if (e.NewValue == null)
                throw new Exception("eGoods.DataSource не может быть null.");

            if (e.NewValue is GTDGoody)
            {
                eGoods control = (eGoods)sender;

                if (e.OldValue != null)
                {
                    // Detaches only the g37 and GTD handlers of the previous item.
                    control.ClearRefEvent((GTDGoody)e.OldValue);
                }
                GTDGoody data = (GTDGoody)e.NewValue;
                ((eGoods)sender).CheckShineBtn();
                // Removing the handler before adding it keeps at most one subscription of this
                // control on the same g37 object, even if the handler was already attached.
                data.g37.PropertyChanged -= control.g37_PropertyChanged;
                data.g37.PropertyChanged += control.g37_PropertyChanged;

                //Bug95096
                GTD gtd = data.MainObject as GTD;
                if (gtd != null)
                {
                    gtd.PropertyChanged -= control.gtd_PropertyChanged;
                    gtd.PropertyChanged += control.gtd_PropertyChanged;
                }

                data.PropertyChanged -= control.data_PropertyChanged;
                data.PropertyChanged += control.data_PropertyChanged;

                Binding bd;
                // Print template 2 is fetched once here and shared by the four HLTextBox fields
                // g31, g39, g40 and g44.
                var tpl = (PrintTemplate)AppData.Report.GetTemplate(2);
                //Bug95096
                if (gtd != null)
                {
                    // Only the read-only case is applied when the item is bound. Switching back to
                    // editable happens in gtd_PropertyChanged when Regime or DateCalculate
                    // changes.
                    if (gtd.gA.Date >= new DateTime(2018, 4, 1))
                    {
                        control.g33_3.IsReadOnly = true;
                        control.g33_3.Style = (Style)control.TryFindResource("GTDTextEditDisable");
                    }
                }
                // TwoWay bindings write user edits straight into the item. OneWay bindings, such
                // as GoodyNum, RestrictionSign_sum, G47AddCodesStr, RegimeCode and the g41 unit
                // code, only display values computed elsewhere.
                bd = new Binding("StringValue") { Source = data.g31, Mode = BindingMode.TwoWay };
                control.g31.PrintTemplate = tpl;
                control.g31.ComponentName = "g31";
                control.g31.AddedText = PrintGTD.AddedText;
                control.g31.SetBinding(HLTextBox.TextProperty, bd);
                control.TextEdit_AddCode.SetBinding(TextBlock.TextProperty, new Binding("G47AddCodesStr") { Source = data, Mode = BindingMode.OneWay });

                bd = new Binding("GoodyNum") { Source = data, Mode = BindingMode.OneWay };
                control.g32.SetBinding(BaseEdit.EditValueProperty, bd);


                bd = new Binding("g32_2") { Source = data, Mode = BindingMode.TwoWay };
                control.g32_2.SetBinding(BaseEdit.EditValueProperty, bd);


                bd = new Binding("g33") { Source = data, Mode = BindingMode.TwoWay };
                control.g33_1.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("TnvedDopCode") { Source = data, Mode = BindingMode.TwoWay };
                control.g33_3.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("g33_1_1") { Source = data, Mode = BindingMode.TwoWay };
                control.g33_2.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("RestrictionSign_sum") { Source = data, Mode = BindingMode.OneWay };
                control.CB_g33_2_2.SetBinding(BaseEdit.EditValueProperty, bd);

                // Rebuilds the marking model from the new item, so marking edits made for a
                // previous item are not carried over.
                control.InitializeG33_3Marking(data);

                bd = new Binding("Code") { Source = data.g34, Mode = BindingMode.TwoWay };
                control.g34.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("Code") { Source = data.g34b, Mode = BindingMode.TwoWay };
                control.g34b.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("g35") { Source = data, Mode = BindingMode.TwoWay };
                control.g35.SetBinding(NumericEdit.EditValueProperty, bd);

                bd = new Binding("Code") { Source = data.g36.Duty, Mode = BindingMode.TwoWay };
                control.g36_Duty.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("Code") { Source = data.g36.NDS, Mode = BindingMode.TwoWay };
                control.g36_NDS.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("Code") { Source = data.g36.Excise, Mode = BindingMode.TwoWay };
                control.g36_Excis.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("Code") { Source = data.g36.Tax, Mode = BindingMode.TwoWay };
                control.g36_Sbor.SetBinding(BaseEdit.EditValueProperty, bd);

                // MainObject must be a non-null GTD at this point. A null MainObject makes the
                // Regime access throw, and any other type makes the direct cast throw.
                bd = new Binding("RegimeCode") { Source = ((GTD)data.MainObject).Regime, Mode = BindingMode.OneWay };
                control.g37_1.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("G37_2") { Source = data.g37, Mode = BindingMode.TwoWay };
                control.g37_2.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("G37_3") { Source = data.g37, Mode = BindingMode.TwoWay };
                control.g37_3.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("g38") { Source = data, Mode = BindingMode.TwoWay };
                control.g38.SetBinding(NumericEdit.EditValueProperty, bd);

                bd = new Binding("g38_2") { Source = data, Mode = BindingMode.TwoWay };
                control.g38_2.SetBinding(NumericEdit.EditValueProperty, bd);

                bd = new Binding("StringValue") { Source = data.g39, Mode = BindingMode.TwoWay };
                control.g39.PrintTemplate = tpl;
                control.g39.ComponentName = "g39";
                control.g39.AddedText = PrintGTD.AddedText;
                control.g39.SetBinding(HLTextBox.TextProperty, bd);

                bd = new Binding("StringValue") { Source = data.g40, Mode = BindingMode.TwoWay };
                control.g40.PrintTemplate = tpl;
                control.g40.ComponentName = "g40";
                control.g40.AddedText = PrintGTD.AddedText;
                control.g40.SetBinding(HLTextBox.TextProperty, bd);

                bd = new Binding("CountValue") { Source = data.g41, Mode = BindingMode.TwoWay };
                control.g41_1.SetBinding(NumericEdit.EditValueProperty, bd);

                bd = new Binding("Code") { Source = data.g41.Name, Mode = BindingMode.OneWay };
                control.g41_2.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("OriginalInvoiceCost") { Source = data, Mode = BindingMode.TwoWay };
                control.eOriginalInvoiceCost.SetBinding(NumericEdit.EditValueProperty, bd);
                // The editor background follows a brush that the item computes, so the item
                // decides how the invoice cost is highlighted.
                control.eOriginalInvoiceCost.SetBinding(BackgroundProperty, new Binding("OriginalInvoiceCost_Background") { Source = data, Mode = BindingMode.OneWay });

                bd = new Binding("Count") { Source = data.g42, Mode = BindingMode.TwoWay };
                control.g42.SetBinding(NumericEdit.EditValueProperty, bd);
                // Subscribed with a plain +=. The handler is then called once by hand with a
                // synthetic event, because the event only reports later changes and the
                // strike-through must match the current gratis flag right away.
                data.PropertyChanged += control.G42_PropertyChanged;
                control.G42_PropertyChanged(null, new PropertyChangedEventArgs("g42GratisDelivery"));

                // PropertyChanged as the trigger pushes each change of the g43 codes to the source
                // as soon as the editor value changes, instead of waiting for the property's
                // default trigger.
                bd = new Binding("CodePlase") { Source = data.g43, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                control.g43_1.SetBinding(BaseEdit.EditValueProperty, bd);
                bd = new Binding("CodeR") { Source = data.g43, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                control.g43_2.SetBinding(BaseEdit.EditValueProperty, bd);

                bd = new Binding("StringValue") { Source = data.g44, Mode = BindingMode.TwoWay };
                control.g44.PrintTemplate = tpl;
                control.g44.ComponentName = "g44";
                control.g44.AddedText = PrintGTD.AddedText;
                control.g44.SetBinding(HLTextBox.TextProperty, bd);

                bd = new Binding("g45") { Source = data, Mode = BindingMode.TwoWay };
                control.g45.SetBinding(NumericEdit.EditValueProperty, bd);
                // The same manual call applies the current Is_g45_clear state to g45 straight
                // after its binding is set.
                control.G42_PropertyChanged(null, new PropertyChangedEventArgs("Is_g45_clear"));

                bd = new Binding("g46") { Source = data, Mode = BindingMode.TwoWay };
                control.g46.SetBinding(NumericEdit.EditValueProperty, bd);

                control.RefreshStateDopCode();

                // Instructions depend on the newly bound g31, so they are refreshed only after the
                // bindings exist.
                control.UpdateTnvedInstructions(data);

                // A total item locks only g34 and g37_2. A list item locks the code, country,
                // payment and procedure fields and disables the restriction combo. Any other item
                // gets the normal style on those fields and the combo enabled. FindResource throws
                // when the key is missing, unlike the TryFindResource calls above.
                if (data.IsTotalGoody)
                {
                    object s = control.FindResource("GTDTextEditDisable");
                    if (s != null && s is Style)
                    {
                        control.g34.Style = (Style)s;
                        control.g37_2.Style = (Style)s;
                    }
                }
                else if (data.IsListGoodys)
                {
                    object s = control.FindResource("GTDTextEditDisable");
                    if (s != null && s is Style)
                    {
                        control.g33_1.Style = (Style)s;
                        control.g34.Style = (Style)s;
                        control.g36_Sbor.Style = (Style)s;
                        control.g36_Duty.Style = (Style)s;
                        control.g36_Excis.Style = (Style)s;
                        control.g36_NDS.Style = (Style)s;
                        control.CB_g33_2_2.Style = (Style)s;
                        control.CB_g33_2_2.IsEnabled = false;
                        control.g37_2.Style = (Style)s;
                    }
                }
                else
                {
                    object s = control.FindResource("GTDTextEdit");
                    if (s != null && s is Style)
                    {
                        control.g33_1.Style = (Style)s;
                        control.g34.Style = (Style)s;
                        control.g36_Sbor.Style = (Style)s;
                        control.g36_Duty.Style = (Style)s;
                        control.g36_Excis.Style = (Style)s;
                        control.g36_NDS.Style = (Style)s;
                        control.CB_g33_2_2.Style = (Style)s;
                        control.CB_g33_2_2.IsEnabled = true;
                        control.g37_2.Style = (Style)s;
                    }
                }
            }
            else
            {
                // The message includes the full type name of the rejected value, so the wrong type
                // can be seen in the exception.
                throw new Exception("eGoods.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        /// <summary>
        /// Reverses the g37 and GTD subscriptions made in DataSourceChnaged, using the same handler
        /// instances of this control.
        /// </summary>
        private void ClearRefEvent(GTDGoody data)
        {
            data.g37.PropertyChanged -= g37_PropertyChanged;
            GTD gTD = data.MainObject as GTD;
            if (gTD != null)
            {
                gTD.PropertyChanged -= gtd_PropertyChanged;
            }
        }

        /// <summary>
        /// Once the transition date from the application properties has been reached (that date on
        /// or before today), the instruction text is computed from g31. Before that date the text
        /// is cleared. Example: with the transition date set to tomorrow, the text becomes "" and
        /// the instruction button is collapsed. The button is visible only when the text is
        /// non-empty.
        /// </summary>
        private void UpdateTnvedInstructions(GTDGoody data)
        {
            if (data != null)
            {
                if (AppData.Properties.TransitionPeriodProperty.TransitionPeriodDateSprG31.Date <= DateTime.Now.Date)
                {
                    TnvedInstructions ti = new TnvedInstructions();
                    data.g31.TnvedInstructions = ti.GetInstructions(data.g31);
                }
                else
                {
                    data.g31.TnvedInstructions = "";
                }
                bTnvedInstructions.Visibility = string.IsNullOrEmpty(data.g31.TnvedInstructions) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Does nothing while the owning GTD has DontShowStoimSir set. Otherwise, when G37_2
        /// becomes "21" while G37_1 is "40", it opens a modal dialog prefilled with the
        /// raw-material cost from g31. Other property names and other code pairs are ignored.
        /// </summary>
        private void g37_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (DataSource.MainObject is GTD && (((GTD)DataSource.MainObject).DontShowStoimSir)) return;

            if (e.PropertyName == "G37_2" && DataSource.g37.G37_2 == "21" &&
                DataSource.g37.G37_1 == "40")
            {
                StoimSyrWindow window = new StoimSyrWindow(DataSource.g31.StoimSyr)
                {
                    Owner = LayerManager.Owner
                };
                if (DataSource.g37.G37_1 == "40" && DataSource.g37.G37_2 == "21")
                {
                    window.CheckBox_addrowg44.Visibility = Visibility.Visible;
                    window.CheckBox_addrowg44.IsEnabled = true;
                    window.CheckBox_addrowg44.IsChecked = true;
                }
                else
                {
                    window.CheckBox_addrowg44.Visibility = Visibility.Collapsed;
                    window.CheckBox_addrowg44.IsEnabled = false;
                    window.CheckBox_addrowg44.IsChecked = false;
                }
                // ShowDialog returns a nullable bool. Only an explicit true, meaning OK, writes
                // anything back. Cancel or closing the window leaves the item unchanged.
                if (window.ShowDialog() == true)
                {
                    DataSource.g31.StoimSyr = window.StoimSyr;
                    if (window.CheckBox_addrowg44.IsChecked == true)
                    {
                        // Looks for an existing g44 row with document code "10014" first, so
                        // confirming the dialog again updates that row instead of adding a second
                        // one.
                        G44_Data row =
                            DataSource.g44.List.FirstOrDefault(s => s.DocumentCode == "10014");
                        bool insertToG44 = row == null;
                        if (insertToG44)
                        {
                            row = new G44_Data(DataSource);
                        }
                        // Dictionary 33 is loaded for the declaration date gA.Date. If it has no
                        // "10014" record, the row keeps whatever fields it already had, but the
                        // processing cost below is still set.
                        var dict = (sprDocumentCode)AppData.Dictionarys.GetDictionary(33, new object[] { ((GTD)DataSource.MainObject).gA.Date });
                        sprDocumentCodeRec record = dict.List.Cast<sprDocumentCodeRec>().FirstOrDefault(s => s.Code == "10014");
                        if (record != null)
                        {
                            row.Assign(record);
                        }
                        row.ProcessingGoodsCost = window.StoimSyr;
                        // Only a newly created row is added to the list. An existing row was
                        // edited in place.
                        if (insertToG44)
                        {
                            DataSource.g44.List.Add(row);
                        }
                    }
                }
            }
        }
        


        /// <summary>
        /// Handles several item properties in one place. The gratis flag strikes through g42 and
        /// Is_g45_clear strikes through g45. DopCodeExists refreshes the extra-code state. A change
        /// of g33 moves focus to the extra-code field. Any other property name is ignored, and
        /// sender is never read, which is why DataSourceChnaged can pass null.
        /// </summary>
        void G42_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "g42GratisDelivery")
            {
                if (DataSource.g42GratisDelivery)
                {
                    g42.TextDecorations = TextDecorations.Strikethrough;
                }
                else
                {
                    g42.TextDecorations = null;
                }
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
            else if (e.PropertyName == "DopCodeExists")
            {
                RefreshStateDopCode();
            }
            else if (e.PropertyName == "g33")
            {
                // Focus is queued through the dispatcher rather than called directly, so it
                // happens after the current property-change notification and any input handling in
                // progress have finished.
                Dispatcher.BeginInvoke(new SetFocusDelegate(g33_3.Focus), null);
            }
        }

        private void RefreshStateDopCode()
        {
        }

        public GTDGoody DataSource
        {
            // Returns null until an item has been assigned, because GetValue yields the default
            // value and the as cast maps it to null.
            get { return GetValue(DataSourceProperty) as GTDGoody; }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Change notification raised by the control itself through DoPropertyChange.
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
        /// Reports GoodyCount as changed whenever the list it is attached to changes.
        /// </summary>
        void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            DoPropertyChange("GoodyCount");
        }


        /// <summary>
        /// Key-up routing for the editors. Backspace on g33_2 clears the value. Enter moves focus
        /// along a fixed path: from g33_1 to g33_3, from g33_3 to g31, and from any other field to
        /// the next element. F2 opens the detail editor or dictionary of the field, through
        /// OpenGraf.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back && sender == this.g33_2)
            {
                // By the time KeyUp fires the key has already acted, so the whole value is cleared
                // rather than a single character.
                this.g33_2.EditValue = null;
            }
            else if (e.Key == Key.Return)
            {
                if (sender == g33_1)
                {
                    lockFocusG33_3 = true;
                    // The Enter from g33_1 is not marked handled, unlike the two branches below.
                    g33_3.Focus();
                    lockFocusG33_3 = false;
                }
                else if (sender == g33_3)
                {
                    // From the extra code, Enter jumps straight to the description field g31
                    // instead of following tab order.
                    g31.Focus();
                    e.Handled = true;
                }
                else
                {
                    ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    // MoveFocus starts from OriginalSource, which may be an inner part of a
                    // composite editor, so the next element is found relative to the part that
                    // actually had focus.
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.F2)
            {
                OpenGraf(sender);
            }
        }

        /// <summary>
        /// Opens the commodity code tree picker. Total and list items return at once. It reads the
        /// document date and loads dictionary 7 for that date, and records how long this took so
        /// the picker can report its opening time. It preselects the code typed in g33_1, seeds the
        /// search from the goods description, sets country and direction when the item belongs to a
        /// GTD, and runs the picker against the item. The window created by the dictionary must be
        /// a dlgTnvedTree for the property assignments to work.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.IsTotalGoody || DataSource.IsListGoodys) return;
        
            {
                var sw = Stopwatch.StartNew();
                DateTime docDate = GTDService.GetDocumentDate(DataSource);
                BaseDictionary dict = AppData.Dictionarys.GetDictionary(7, new object[] { docDate });
                long preOpenMs = sw.ElapsedMilliseconds;
                BaseDictWindow window = dict.NewWindow();
                window.Owner = (MainWindow)MainWindow.GetWindow(this);
                // The null-conditional protects only DataSource and g31. When g31 exists, its
                // GoodsGroupDescription is expected to be non-null.
                string initText = DataSource?.g31 != null ? DataSource.g31.GoodsGroupDescription.GoodsDescription : "";
                (window as dlgTnvedTree).MinLength = 10;
                (window as dlgTnvedTree).CodeToSelect = g33_1.Text;
                GTD gtd = DataSource.MainObject as GTD;
                if (gtd != null)
                {
                    // The country is looked up by the code in field 16 at the document date. If no
                    // country is found, the picker's country is left unset.
                    var country = ((sprCountry)AppData.Dictionarys.GetDictionary(1, new object[] { docDate })).GetCountryByCode(gtd?.g16.Code);
                    if (country != null)
                    {
                        (window as dlgTnvedTree).Country = country;
                    }

                    (window as dlgTnvedTree).Direction = gtd.Regime.Direction == Direction.export ? GoodsHelpDirection.export : GoodsHelpDirection.import;
                }

                (window as dlgTnvedTree).SetSearchText(initText);
                (window as dlgTnvedTree).SetVtoTnvedSearchText(g33_1.Text);
                (window as dlgTnvedTree).PreOpenElapsedMs = preOpenMs;
                dict.ExecWindowed(DataSource, window, false);
            }
        }

        /// <summary>
        /// Picks the country code for g34 from dictionary 1, using the extra argument 570 and the
        /// document date. Total and list items are skipped. Focus moves to g34b only when Exec
        /// reports a successful pick.
        /// </summary>
        private void link34_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.IsTotalGoody || DataSource.IsListGoodys) return;

            DateTime docDate = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(1, 570, new object[] { docDate }).Exec(DataSource.g34, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g34b);
            }

        }

        /// <summary>
        /// Returns while LayerManager is stepping back. Opens the eG31 layer only when it is not
        /// already the active layer, binds it OneTime to the item's g31 object, and focuses the
        /// description editor. razdel then selects a subsection: 1 and 3 to 6 simulate focus on
        /// that subsection, 2 and 21 to 23 call Open31_2 with 0 to 3, and 61 and 62 call Open31_6
        /// with 1 and 2. Example: Open31(22) calls Open31_2(2). When eG31 is already active, razdel
        /// is ignored.
        /// </summary>
        public void Open31(int razdel = 0)
        {
            if (LayerManager.DoBack) return;

            //Проверяем, не открыт ли слой eGoods.eG31
            if (LayerManager.ActiveLayer.GetType() != typeof(eG31))
            {
                eG31 e = new eG31();
                Binding binding = new Binding("g31");
                binding.Source = DataSource;
                binding.Mode = BindingMode.OneTime;
                e.SetBinding(eG31.DataSourceProperty, binding);
                // The layer is placed at canvas31's left + 10 - 65 horizontally, and at this
                // control's top plus canvas31's top + 10 vertically. g31 is the anchor passed with
                // the layer.
                LayerManager.AddLayer((int)Canvas.GetLeft(canvas31) + 10 - 65, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas31) + 10, e, g31);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.eGoodsGroupDescription);

                switch (razdel)
                {
                    case 1: e.canvas31_1_GotKeyboardFocus(null, null); break;
                    case 2: e.Open31_2(0); break;
                    case 3: e.canvas31_3_GotKeyboardFocus(null, null); break;
                    case 4: e.canvas31_4_GotKeyboardFocus(null, null); break;
                    case 5: e.canvas31_5_GotKeyboardFocus(null, null); break;
                    case 6: e.canvas31_6_GotKeyboardFocus(null, null); break;
                    case 21: e.Open31_2(1); break;
                    case 22: e.Open31_2(2); break;
                    case 23: e.Open31_2(3); break;
                    case 61: e.Open31_6(1); break;
                    case 62: e.Open31_6(2); break;
                    default: break;
                }
            }


        }

        /// <summary>
        /// Also called with null arguments from link31_Click and OpenGraf, so it decides from
        /// Keyboard.FocusedElement alone. It opens when focus is on the link, or on g31 while eG31
        /// is not already the active layer.
        /// </summary>
        private void canvas31_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (LayerManager.DoBack) return;
            if (Keyboard.FocusedElement == link31)
            {
                Open31();
                return;
            }
            FrameworkElement curFocusedElement = (FrameworkElement)Keyboard.FocusedElement;

            if (curFocusedElement == g31)
            {
                if (fLayerManager.ActiveLayer.GetType() == typeof(eG31))
                {
                    return;
                }
                else
                {
                    Open31();
                }
            }
        }

        private void link31_Click(object sender, RoutedEventArgs e)
        {
            canvas31_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Maps the sender field to its detail action. The g33_3 test is a separate if, but g33_3
        /// matches none of the later branches, so it triggers only the extra-code dialog. A sender
        /// with no match does nothing.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == g33_3)
            {
                linkDopCodes_Click(null, null);
            }
            if (sender == g31)
            {
                canvas31_GotKeyboardFocus(null, null);
            }
            else if (sender == g33_1)
            {
                Hyperlink_Click(null, null);
            }
            else if (sender == this.g34)
            {
                link34_Click(null, null);
            }
            else if (sender == this.g34b)
            {
                link34b_Click(null, null);
            }
            else if (sender == this.g36_Sbor || sender == this.g36_NDS
                || sender == this.g36_Excis || sender == this.g36_Duty)
            {
                link36_Click(null, null);
            }
            else if (sender == this.g37_3 || sender == this.g37_2 || sender == this.g37_1)
            {
                linkG37_Click(null, null);
            }
            else if (sender == this.g39)
            {
                link39_Click(null, null);
            }
            else if (sender == this.g40)
            {
                canvas40_GotKeyboardFocus(null, null);
            }
            else if (sender == this.g44)
            {
                canvas44_GotKeyboardFocus(null, null);
            }
        }

        /// <summary>
        /// A GTD with Resolution 2 gets the view-model based editor. Any other resolution, or a
        /// MainObject that is not a GTD, gets the classic eG40 layer.
        /// </summary>
        public void Open40()
        {
            GTD gtd = DataSource.MainObject as GTD;
            if (gtd != null && gtd.Resolution == 2)
            {
                OpenG40ResolutionTwo();
                return;
            }
            OpenG40ResolutionOne();
        }

        /// <summary>
        /// Classic editor bound OneTime to the item's g40 object. It is placed 200 units left of
        /// canvas40 and focused on its default element.
        /// </summary>
        private void OpenG40ResolutionOne()
        {
            eG40 e = new eG40();
            var binding = new Binding("g40");
            binding.Source = DataSource;
            binding.Mode = BindingMode.OneTime;
            e.SetBinding(eG40.DataSourceProperty, binding);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas40) - 200, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas40) + 10, e, g40);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.DefaultElement);
        }

        /// <summary>
        /// The view model wraps the g40 object directly, so no binding is needed. The position and
        /// anchor are the same as for the classic editor.
        /// </summary>
        private void OpenG40ResolutionTwo()
        {
            var context = new Broker.GTD.R2.G40Components.ViewModels.eG40_R2ViewModel(DataSource.g40);
            var control = new Broker.GTD.R2.G40Components.eG40_r2(context);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas40) - 200, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas40) + 10, control, g40);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(control), control.DefaultElement);
        }

        /// <summary>
        /// Focus on link40 opens the editor unconditionally. Focus on g40 opens it only when eG40
        /// is not already active and g37_2 is not "00". Example: with g37_2 equal to "00", tabbing
        /// into g40 opens nothing.
        /// </summary>
        private void canvas40_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack) return;
            if (Keyboard.FocusedElement == link40)
            {
                Open40();
                return;
            }
            FrameworkElement curFocusedElement = (FrameworkElement)Keyboard.FocusedElement;

            if (curFocusedElement == g40)
            {
                if (fLayerManager.ActiveLayer.GetType() == typeof(eG40))
                {
                    return;
                }
                else if (g37_2.Text != "00")
                {
                    Open40();
                }
            }
        }

        private void link40_Click(object sender, RoutedEventArgs e)
        {
            canvas40_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Opens the payment-features layer bound OneTime to g36. It is positioned from canvas34's
        /// left and canvas36's top, anchored to g36_NDS, and focused on its eSbor editor. Unlike
        /// the other layer openers, it does not check DoBack.
        /// </summary>
        public void Open36()
        {
            eG36 e = new eG36();
            var binding = new Binding("g36");
            binding.Source = DataSource;
            binding.Mode = BindingMode.OneTime;
            e.SetBinding(eG36.DataSourceProperty, binding);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas34) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas36) + 10, e, g36_NDS);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.eSbor);
        }

        private void canvas36_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        /// <summary>
        /// List items cannot open the payment layer. Total items can.
        /// </summary>
        private void link36_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.IsListGoodys) return;

            Open36();
        }

        /// <summary>
        /// After a successful pick from dictionary 9 (procedures), focus moves to 38.
        /// </summary>
        private void linkG37_Click(object sender, RoutedEventArgs e)
        {
            DateTime docDate = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(9, new object[] { docDate }).Exec(DataSource.g37, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g38);
            }
        }

        /// <summary>
        /// Opens the same way as focusing the field, so the same checks apply.
        /// </summary>
        private void link39_Click(object sender, RoutedEventArgs e)
        {
            canvas39_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Opens the g39 layer bound OneTime to the item's g39 object. It is positioned 100 units
        /// left of canvas37 at canvas39's height and focused on eOstCurrency.
        /// </summary>
        public void Open39()
        {
            eG39 e = new eG39();
            Binding binding = new Binding("g39");
            binding.Source = DataSource;
            binding.Mode = BindingMode.OneTime;
            e.SetBinding(eG39.DataSourceProperty, binding);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas37) - 100, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas39) + 10, e, g39);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.eOstCurrency);
        }

        /// <summary>
        /// Unlike g31, g40 and g44, the test here is whether the focused element's DataContext is
        /// the g39 editor itself. Focus on link39 opens the layer directly.
        /// </summary>
        private void canvas39_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack) return;
            if (Keyboard.FocusedElement == link39)
            {
                Open39();
                return;
            }
            FrameworkElement curFocusedElement = (FrameworkElement)Keyboard.FocusedElement;

            if (curFocusedElement.DataContext == g39)
            {
                if (fLayerManager.ActiveLayer.GetType() == typeof(eG39))
                {
                    return;
                }
                else
                {
                    Open39();
                }
            }
        }


        /// <summary>
        /// Opens the g43 layer bound OneTime to the item's g43 object. It is anchored to g43_1 and
        /// focused on eCodeM.
        /// </summary>
        public void Open43()
        {
            eG43 e = new eG43();
            Binding binding = new Binding("g43");
            binding.Source = DataSource;
            binding.Mode = BindingMode.OneTime;
            e.SetBinding(eG43.DataSourceProperty, binding);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas43) - 100, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas43) + 10, e, g43_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.eCodeM);
        }

        /// <summary>
        /// As with g39, the test is on the focused element's DataContext being g43_1. An already
        /// active eG43 layer stops a second one from opening.
        /// </summary>
        private void canvas43_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack) return;
            if (Keyboard.FocusedElement == link43)
            {
                Open43();
                return;
            }
            FrameworkElement curFocusedElement = (FrameworkElement)Keyboard.FocusedElement;

            if (curFocusedElement.DataContext == g43_1)
            {
                if (fLayerManager.ActiveLayer.GetType() == typeof(eG43))
                {
                    return;
                }
                else
                {
                    Open43();
                }
            }
        }

        private void link43_Click(object sender, RoutedEventArgs e)
        {
            canvas43_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Double click uses the same routing as F2.
        /// </summary>
        private void g44_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }


        /// <summary>
        /// The choice by Resolution is the same as in Open40: 2 selects eG44_R2, and anything else,
        /// including a MainObject that is not a GTD, selects eG44_.
        /// </summary>
        public void Open44()
        {
            GTD gtd = DataSource.MainObject as GTD;
            if (gtd != null && gtd.Resolution == 2)
            {
                OpenG44ResolutionTwo();
                return;
            }


            OpenG44ResolutionOne();
        }

        /// <summary>
        /// Both g44 editors are bound OneTime to the same g44 object, placed at the same spot and
        /// focused on ePresentedDocumentModeCode.
        /// </summary>
        private void OpenG44ResolutionOne()
        {
            eG44_ e = new eG44_();
            var binding = new Binding("g44");
            binding.Source = DataSource;
            binding.Mode = BindingMode.OneTime;
            e.SetBinding(eG44_.DataSourceProperty, binding);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas44) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas44) + 10, e, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.ePresentedDocumentModeCode);
        }

        private void OpenG44ResolutionTwo()
        {
            var control = new eG44_R2();
            var data = new Binding("g44");
            data.Source = DataSource;
            data.Mode = BindingMode.OneTime;
            control.SetBinding(eG44_R2.DataSourceProperty, data);
            fLayerManager.AddLayer((int)Canvas.GetLeft(canvas44) + 10, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(canvas44) + 10, control, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(control), control.ePresentedDocumentModeCode);
        }

        /// <summary>
        /// Both g44 editor types count as already open, so switching resolution does not stack a
        /// second documents layer.
        /// </summary>
        private void canvas44_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack) return;
            if (Keyboard.FocusedElement == link44)
            {
                Open44();
                return;
            }
            FrameworkElement curFocusedElement = (FrameworkElement)Keyboard.FocusedElement;

            if (curFocusedElement == g44)
            {
                if (fLayerManager.ActiveLayer is eG44_ || fLayerManager.ActiveLayer is eG44_R2)
                {
                    return;
                }
                else
                {
                    Open44();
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

        /// <summary>
        /// The layer owner must be a MainWindow. The item number and the list flag are passed so
        /// the regulation view can target this item.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (LayerManager.Owner as MainWindow).OpenNR(DataSource.GoodyNum, DataSource.IsListGoodys);
        }

        /// <summary>
        /// For a declaration dated on or after the fixed cutoff, it shows a notice that extra codes
        /// are not used and returns. Otherwise it looks up the code typed in g33_1 in dictionary 7
        /// at the document date. It offers that code's extra-code tree in a dialog and assigns the
        /// chosen row to the item only on OK with a selection. A missing record or an empty tree
        /// each produce a warning message instead.
        /// </summary>
        private void linkDopCodes_Click(object sender, RoutedEventArgs e)
        {
            //Bug94978
            var gTD = (GTD)DataSource.MainObject;
            // The direct cast allows a null MainObject, which skips the date check, but throws for
            // any other non-GTD type.
            if (gTD != null && gTD.gA.Date >= new DateTime(2018, 4, 1))
            {
                MessageBox.Show("Доп. коды не используются", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            DateTime docDate = GTDService.GetDocumentDate(DataSource);
            sprTnved sprTnv = (sprTnved)AppData.Dictionarys.GetDictionary(7, new object[] { docDate });
            sprTnvedTree tree = sprTnv.GetTnvedRecByCode(g33_1.Text, false);
            if (tree != null)
            {
                if (tree.DopCodesTree != null)
                {
                    DlgTnvedDopCodes dlg = new DlgTnvedDopCodes(g33_1.Text, tree.DopCodesTree)
                    {
                        Owner = LayerManager.Owner
                    };
                    if (dlg.ShowDialog() == true)
                    {
                        if (dlg.SelectedRow != null)
                        {
                            DataSource.Assign(dlg.SelectedRow);
                        }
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

        /// <summary>
        /// Each typed character normally arrives as its own composition, so testing the first
        /// character lets only digits be typed. Example: typing "7" passes, while typing "a" is
        /// swallowed.
        /// </summary>
        private void g33_3_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text.Length > 0 && !Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        private void g33_3_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void g33_1_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Opens field instructions for the section that has keyboard focus, or for the section
        /// whose layer is first in LayerManager. Checks run in a fixed order and the first match
        /// wins. Example: with focus in canvas32 while eG31 is the first layer, the g31
        /// instructions open. When nothing matches, no help opens.
        /// </summary>
        public void OpenHelp()
        {
            if (canvas31.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g31");
            }
            else if (fLayerManager.GetFirstLayer() is eG31)
            {
                Helper.OpenInstruction(DataSource, "g31");
            }
            else if (canvas32.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g32");
            }
            else if (canvas33.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g33");
            }
            else if (canvas33_1.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g33");
            }
            else if (canvas33_2.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g33");
            }
            else if (canvas33_3.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g33");
            }
            else if (canvas34.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g34");
            }
            else if (canvas35.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g35");
            }
            else if (canvas36.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g36");
            }
            else if (fLayerManager.GetFirstLayer() is eG36)
            {
                Helper.OpenInstruction(DataSource, "g36");
            }
            else if (canvas37.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g37");
            }
            else if (canvas38.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g38");
            }
            else if (canvas39.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g39");
            }
            else if (fLayerManager.GetFirstLayer() is eG39)
            {
                Helper.OpenInstruction(DataSource, "g39");
            }
            else if (canvas40.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g40");
            }
            else if (fLayerManager.GetFirstLayer() is eG40)
            {
                Helper.OpenInstruction(DataSource, "g40");
            }
            else if (canvas41.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g41");
            }
            else if (canvas42.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g42");
            }
            else if (canvas43.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g43");
            }
            else if (fLayerManager.GetFirstLayer() is eG43)
            {
                Helper.OpenInstruction(DataSource, "g43");
            }
            else if (canvas44.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g44");
            }
            else if (fLayerManager.GetFirstLayer() is eG44_)
            {
                Helper.OpenInstruction(DataSource, "g44");
            }
            else if (fLayerManager.GetFirstLayer() is eG44_R2)
            {
                Helper.OpenInstruction(DataSource, "g44");
            }
            else if (canvas45.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g45");
            }
            else if (canvas46.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g46");
            }
        }

        private void Classificator_Click(object sender, RoutedEventArgs e)
        {
            OpenClassificator();
        }

        /// <summary>
        /// MainObject must be a GTD. A Resolution of 2 opens the R2 selector with true as its
        /// second argument, and any other value opens the classic selector with false.
        /// </summary>
        public void OpenClassificator()
        {
            var isResolutionTwo = ((GTD)DataSource.MainObject).Resolution == 2;

            if (isResolutionTwo)
            {
                OpenClassificatorResolutionTwo();
            }
            else
            {
                OpenClassificatorResolutionOne();
            }
        }

        /// <summary>
        /// Opens a modal selector owned by the window that hosts this control. It receives the
        /// item's restriction sign and the item itself.
        /// </summary>
        private void OpenClassificatorResolutionOne()
        {
            RestrictionSignSelector window = new RestrictionSignSelector(DataSource.RestrictionSign, false)
            {
                Owner = WindowHelper.GetWindow(this),
                Goody = DataSource
            };
            window.ShowDialog();
        }


        private void OpenClassificatorResolutionTwo()
        {
            var window = new Broker.GTD.R2.G33Components.RestrictionSignSelectorR2(DataSource.RestrictionSign, true)
            {
                Owner = WindowHelper.GetWindow(this),
                Goody = DataSource
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Back and Delete clear the whole value of g32_2. The event is not marked handled, so the
        /// editor still receives the key.
        /// </summary>
        private void G32_2_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                this.g32_2.EditValue = null;
            }
        }

        /// <summary>
        /// Opens the description layer straight at subsection 1.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Open31(1);
        }

        private void EGoods_OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Same as link34_Click, but it fills g34b and then moves focus on to g35.
        /// </summary>
        private void link34b_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.IsTotalGoody || DataSource.IsListGoodys) return;

            DateTime docDate = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary(1, 570, new object[] { docDate }).Exec(DataSource.g34b, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g35);
            }
        }

        private void linkG33_3_r2_Click(object sender, RoutedEventArgs e)
        {
            OpenG33_3ResolutionTwo();
        }

        /// <summary>
        /// The marking model is created on demand if DataSource has not built it yet. The view
        /// model receives the model, an Excel import service, and SaveG33_3Marking as the save
        /// callback. The layer position is computed from canvas33_3's origin, translated into the
        /// coordinates of the LayerManager panel, with y shifted 10 units down.
        /// </summary>
        private void OpenG33_3ResolutionTwo()
        {
            // G33 3 = Штриховые коды товара.
            if (_g33_3Marking == null)
            {
                InitializeG33_3Marking(DataSource);
            }
            var viewModel = new G33_3_R2ViewModel(_g33_3Marking, new G33_3ExcelImportService(), SaveG33_3Marking);
            var control = new Broker.GTD.R2.G33Components.Views.G33_3_R2(viewModel);
            var canvasPoint = canvas33_3.TranslatePoint(new Point(0, 0), (UIElement)fLayerManager.Panel);
            var x = (int)canvasPoint.X - 400; // 400 - magic number, к сожалению, в методе AddLayer неясно, что это за координаты.
            var y = (int)canvasPoint.Y + 10;
            fLayerManager.AddLayer(x, y, control, g33_3_r2);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(control), control.DefaultElement);
        }

        private void g33_3_r2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text.Length > 0 && !Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        private void g33_3_r2_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Null-safe for the item: a null item, or null fields, give an empty GTIN and no NTINs, so
        /// the model is never left without values.
        /// </summary>
        private void InitializeG33_3Marking(GTDGoody data)
        {
            _g33_3Marking = new Broker.GTD.R2.G33Components.Models.G33_3Marking { Gtin = data?.G33_3MarkingGtin ?? string.Empty };
            _g33_3Marking.ReplaceNtins(DeserializeG33_3Ntins(data?.G33_3MarkingNtins));
        }

        /// <summary>
        /// Writes the GTIN, with null stored as an empty string, and the NTIN tokens joined by
        /// Environment.NewLine. Example: tokens ["A","B"] are stored as "A\r\nB" on Windows, and
        /// DeserializeG33_3Ntins reads that back as ["A","B"]. A null DataSource or null marking
        /// saves nothing.
        /// </summary>
        private void SaveG33_3Marking(Broker.GTD.R2.G33Components.Models.G33_3Marking marking)
        {
            if (DataSource == null || marking == null) return;
            DataSource.G33_3MarkingGtin = marking.Gtin ?? string.Empty;
            DataSource.G33_3MarkingNtins = string.Join(Environment.NewLine, marking.GetNtinTokens());
        }

        /// <summary>
        /// Reverses SaveG33_3Marking. Blank input gives an empty array. Otherwise the text is split
        /// on both CRLF and LF, each token is trimmed, and blank tokens are dropped. Example: " 123
        /// \n\n456" gives ["123","456"]. Because "\r\n" is listed first it is consumed as one
        /// separator, and trimming removes any stray CR that remains.
        /// </summary>
        private static string[] DeserializeG33_3Ntins(string serializedNtins)
        {
            if (string.IsNullOrWhiteSpace(serializedNtins)) return Array.Empty<string>();
            return serializedNtins
                .Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(token => token.Trim())
                .Where(token => !string.IsNullOrWhiteSpace(token))
                .ToArray();
        }
    }
}
