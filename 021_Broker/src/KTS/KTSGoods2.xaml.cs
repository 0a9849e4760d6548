/*
 * Edits the goods items of a KTS2 document one item at a time. Setting DataSource subscribes the
 * control to the document's list and property changes, binds the item-number combo and jumps to
 * the second item. Each change of GoodyIndex then rebinds every field editor to that item through
 * DoLinkGoody. The navigation buttons, the number combo and its validation keep the index between
 * 1 and Count-1, so the item at index 0 is never shown. Several boxes open a pop-up editor layer
 * through LayerManager or a dictionary dialog chosen by the document date, and Return and F2 key
 * handling moves focus or opens those editors.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Broker.CommonControls;
using Broker.GTD;
using Broker.GTD.R2.G33Components;
using Broker.SprDlg;
using BrokerDataClasses;
using BrokerDataClasses.KTS;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using CommonControl;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using RepoLibrary;

namespace Broker.KTS
{
    /// <summary>
	/// kts_goods2.xaml 的交互逻辑
	/// </summary>
	public partial class KTSGoods2 : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Pop-up layer manager, supplied from outside through the LayerManager property. It is
        /// read for DoBack, ActiveLayer and Owner and used without a null check, so it must be
        /// assigned before any box editor or dialog is opened.
        /// </summary>
        protected LayerManager fLayerManager;

        /// <summary>
        /// fThis points at this instance, and the instance methods below reach their editors
        /// through it. Depending on G33PrintC, one of the two box 33 editors, the text editor
        /// g33_2_2 or the restriction-sign combo CB_g33_2_2, gets the disabled style. DoLinkGoody
        /// restyles CB_g33_2_2 on every item change, while g33_2_2 keeps the style set here.
        /// </summary>
        public KTSGoods2()
        {
            fThis = this;
            InitializeComponent();
            if (!BrokerDataClasses.AppData.Properties.G33Property.G33PrintC)
                g33_2_2.Style = (Style)TryFindResource("GTDTextEditDisable");
            else
                CB_g33_2_2.Style = (Style)TryFindResource("GTDTextEditDisable");
        }

        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set { fLayerManager = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property. GoodyIndex and GoodyNum use it so the
        /// two-way binding on eSelectedGoody follows index changes made in code. DoLinkGoody also
        /// subscribes data_PropertyChanged to this event, so these notifications reach that handler
        /// too, which ignores their names.
        /// </summary>
        protected void DoPropertyChange(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public static readonly DependencyProperty DataSourceProperty;

        static KTSGoods2()
        {
            // Every new value assigned to DataSource, whether from code or from a binding, runs
            // DataSourceChanged.
            FrameworkPropertyMetadata dataSourceMetaData = new FrameworkPropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(KTS2), typeof(KTSGoods2), dataSourceMetaData);
        }

        public KTS2 DataSource
        {
            get => GetValue(DataSourceProperty) as KTS2;
            set => SetValue(DataSourceProperty, value);
        }

        KTSGoods2 fThis;

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // This local holds the control whose DataSource was set; DoObespech and DoLinkGoody
            // act on that control's own editors.
            var fThis = sender as KTSGoods2;
            var data = (KTS2)e.NewValue;
            if (data == null || fThis == null)
                return;
            // Only item additions and removals are acted on; they keep the count box and the
            // number combo in step with the list.
            data.Goodys.ListChanged += fThis.Goodys_ListChanged;
            data.PropertyChanged += fThis.data_PropertyChanged;
            // Box 45.2 takes its style from the new document's IsObespech before any item is
            // bound.
            fThis.DoObespech();
            if (data != null && fThis != null)
            {
                // Setting the index runs DoLinkGoody for Goodys[1], so the document must already
                // hold at least two items at this point.
                fThis.GoodyIndex = 1;//если не проигнорировать первый, то при нулевом индексе несмотря на событие смены DataSource{и переназначения DataContext} будет показан нулевой
                // Two-way binding to GoodyNum: picking 3 in the combo sets GoodyNum to 3, which
                // sets GoodyIndex to 2 and rebinds the editors to that item.
                Binding bGoodyNum = new Binding("GoodyNum");
                bGoodyNum.Source = fThis;
                bGoodyNum.Mode = BindingMode.TwoWay;
                fThis.eSelectedGoody.SetBinding(BaseEdit.EditValueProperty, bGoodyNum);
                fThis.FillComboGoodyNums();
            }
        }

        /// <summary>
        /// Receives both document events and this control's own events. A change of G1_1 re-applies
        /// the box 45.2 style. A change of g42GratisDelivery or Goodys strikes through the
        /// invoiced-cost editor when the current item has g42GratisDelivery set, and clears the
        /// decoration otherwise.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "G1_1")
            {
                DoObespech();
            }
            if (e.PropertyName == "g42GratisDelivery" || e.PropertyName == "Goodys")
                g42.TextDecorations = DataSource.Goodys[fGoodyIndex].g42GratisDelivery ? TextDecorations.Strikethrough : null;
        }

        /// <summary>
        /// Other list change types, such as an item's own property changes, are ignored here.
        /// GoodyIndex is not adjusted when items are added or removed.
        /// </summary>
        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
            {
                eCountGoody.Text = DataSource.Goodys.Count.ToString();
                FillComboGoodyNums();
            }
        }

        /// <summary>
        /// When the document is not an IsObespech case, box 45.2 gets the disabled numeric style;
        /// otherwise it gets the normal text-edit style. FindResource throws if either key is
        /// missing, and DataSource must not be null.
        /// </summary>
        public void DoObespech()
        {
            Style nstyleDisable = (Style)fThis.FindResource("NumericEditDisable");
            Style nstyle = (Style)fThis.FindResource("GTDTextEdit");
            if (!DataSource.IsObespech)
            {
                g45_2.Style = nstyleDisable;
            }
            else
            {
                g45_2.Style = nstyle;
            }
        }

        /// <summary>
        /// Zero-based index into DataSource.Goodys of the item currently shown in the editors.
        /// </summary>
        int fGoodyIndex;
        public int GoodyIndex
        {
            get => fGoodyIndex;
            // There is no range check here, so callers must keep the value within the list. Each
            // assignment rebinds all editors, refreshes the count box and notifies both index
            // properties so the combo shows the new number.
            set
            {
                fGoodyIndex = value;
                DoLinkGoody(DataSource.Goodys[fGoodyIndex]);
                eCountGoody.Text = DataSource.Goodys.Count.ToString();
                DoPropertyChange("GoodyIndex");
                DoPropertyChange("GoodyNum");
            }
        }

        /// <summary>
        /// One-based item number used by the combo: index 1 is shown as 2, and setting 5 selects
        /// index 4.
        /// </summary>
        public int GoodyNum
        {
            get => fGoodyIndex + 1;
            set
            {
                GoodyIndex = value - 1;
                DoPropertyChange("GoodyNum");
            }
        }

        /// <summary>
        /// Fills the combo with the numbers 2 through Count. For example, Count 4 gives the items
        /// 2, 3 and 4, and a list with fewer than two items leaves the combo empty.
        /// </summary>
        private void FillComboGoodyNums()
        {
            if (DataSource != null)
            {
                eSelectedGoody.Items.Clear();
                for (int i = 1; i < DataSource.Goodys.Count; i++)
                {
                    eSelectedGoody.Items.Add(i + 1); //Первый не выбирается
                }
            }
        }

        private void eSelectedNum_KeyUp(object sender, KeyEventArgs e)
        {
            // Focus is moved out to bPriorGoody and straight back, so the combo loses and regains
            // focus after a number is typed and Return is pressed.
            if (e.Key == Key.Return)
            {
                bPriorGoody.Focus();
                eSelectedGoody.Focus();
            }
        }

        private void eSelectedNum_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // The same focus round trip follows a pick from the drop-down list.
            bPriorGoody.Focus();
            eSelectedGoody.Focus();
        }

        private void eSelectedNum_Validate(object sender, ValidationEventArgs e)
        {
            if (DataSource == null)
                return;
            if (e.Value != null)
            {
                int value;
                string s = Convert.ToString(e.Value);
                // Accepts only an integer from 2 to Count inclusive. With Count 5, the values 2 to
                // 5 pass, while 1, 6, an empty entry or text that is not a number are rejected
                // with the message below.
                if (s != null && s != "" && int.TryParse(s, out value))
                    if (value > 1 && value < DataSource.Goodys.Count + 1)
                    {
                        e.IsValid = true;
                        return;
                    }
            }
            e.ErrorContent = "Номер товара должен быть числовым и не может выходить за пределы от 2 до " + DataSource.Goodys.Count;
            e.IsValid = false;
        }

        /// <summary>
        /// Points every field editor at the given item or its sub-objects. Most bindings are
        /// two-way, while the item number, regime code, unit name code and box 47 total are
        /// one-way. SetBinding replaces any earlier binding on the same property, so calling this
        /// again for another item switches the editors over. The handlers on G37 and on the item
        /// are detached before being attached, so revisiting an item does not add duplicates.
        /// Finally, boxes 33, 34, 37.1 and 37.2 are locked or unlocked by item type.
        /// </summary>
        private void DoLinkGoody(KTSGoody2 goody)
        {
            Binding b;
            // Print template shared by the g31 and g44 highlight text boxes, together with their
            // component names and added text.
            PrintTemplate p = BrokerDataClasses.AppData.Report.GetTemplate(GTD_TemplateName.GTD);

            b = new Binding("TypeCorrect"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.gTypeCorrect.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("StringValue"); b.Source = goody.G31; b.Mode = BindingMode.TwoWay;
            fThis.g31.PrintTemplate = p;
            fThis.g31.ComponentName = "g31_1";
            fThis.g31.AddedText = PrintGTD.AddedText;
            fThis.g31.SetBinding(HLTextBox.TextProperty, b);

            b = new Binding("GoodyNum"); b.Source = goody; b.Mode = BindingMode.OneWay;
            fThis.g32_1.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("g32_2"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g32_2.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("GoodsTNVEDCode"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g33_1.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("TnvedDopCode"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g33_3.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("g33_1_2"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g33_2_2.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("RestrictionSign"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.CB_g33_2_2.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("g33_1_3"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g33_2_3.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("g33_1_1"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g33_2.SetBinding(BaseEdit.EditValueProperty, b);

            // The source is the OriginCountry object taken at this moment, so the editor follows
            // changes to its Code but not a later replacement of the object itself. The same holds
            // for the other sub-object sources below.
            b = new Binding("Code"); b.Source = goody.OriginCountry; b.Mode = BindingMode.TwoWay;
            fThis.g34.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("GrossWeightQuantity"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g35.SetBinding(NumericEdit.EditValueProperty, b);

            // The regime code comes from the parent document, which is cast to KTS2, rather than
            // from the item.
            b = new Binding("RegimeCode"); b.Source = ((KTS2)goody.MainObject).Regime; b.Mode = BindingMode.OneWay;
            fThis.g37_1.SetBinding(BaseEdit.EditValueProperty, b);
            b = new Binding("G37_2"); b.Source = goody.G37; b.Mode = BindingMode.TwoWay;
            fThis.g37_2.SetBinding(BaseEdit.EditValueProperty, b);
            // Detaching and then reattaching keeps a single subscription per G37 object, however
            // many times the item is shown.
            goody.G37.PropertyChanged -= fThis.g37_PropertyChanged;
            goody.G37.PropertyChanged += fThis.g37_PropertyChanged;
            b = new Binding("G37_3"); b.Source = goody.G37; b.Mode = BindingMode.TwoWay;
            fThis.g37_3.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("NetWeightQuantity"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g38.SetBinding(NumericEdit.EditValueProperty, b);

            b = new Binding("CountValue"); b.Source = goody.G41; b.Mode = BindingMode.TwoWay;
            fThis.g41_1.SetBinding(NumericEdit.EditValueProperty, b);
            b = new Binding("Code"); b.Source = goody.G41.Name; b.Mode = BindingMode.OneWay;
            fThis.g41_2.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("InvoicedCost"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g42.SetBinding(NumericEdit.EditValueProperty, b);
            fThis.PropertyChanged += data_PropertyChanged;
            // The direct call applies the strike-through state for the item that has just been
            // bound.
            fThis.data_PropertyChanged(null, new PropertyChangedEventArgs("g42GratisDelivery"));

            // UpdateSourceTrigger.PropertyChanged writes the box 43 codes to G43 on each change
            // instead of waiting for the editor to lose focus.
            b = new Binding("CodePlase"); b.Source = goody.G43; b.Mode = BindingMode.TwoWay; b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            fThis.g43_1.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("CodeR"); b.Source = goody.G43; b.Mode = BindingMode.TwoWay; b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            fThis.g43_2.SetBinding(BaseEdit.EditValueProperty, b);

            b = new Binding("StringValue"); b.Source = goody.G44; b.Mode = BindingMode.TwoWay;
            fThis.g44.PrintTemplate = p;
            fThis.g44.ComponentName = "g44_1";
            fThis.g44.AddedText = PrintGTD.AddedText;
            fThis.g44.SetBinding(HLTextBox.TextProperty, b);

            b = new Binding("CustomsCost"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g45_1.SetBinding(NumericEdit.EditValueProperty, b);

            b = new Binding("PreviousCustomsCost"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g45_2.SetBinding(NumericEdit.EditValueProperty, b);

            b = new Binding("StatisticalCost"); b.Source = goody; b.Mode = BindingMode.TwoWay;
            fThis.g46.SetBinding(NumericEdit.EditValueProperty, b);

            // The grid shows the G47 list object directly, so changes made in the eG47 layer to
            // that list appear in the grid.
            GridG47.ItemsSource = ((G47)goody.G47).List;
            b = new Binding("TotalAmount"); b.Source = goody.G47; b.Mode = BindingMode.OneWay;
            fThis.eG47Total.SetBinding(NumericEdit.EditValueProperty, b);

            // goody_PropertyChanged moves focus to the additional-code box once the TNVED code of
            // this item changes.
            goody.PropertyChanged -= goody_PropertyChanged;
            goody.PropertyChanged += goody_PropertyChanged;
            // List-goods and total items get the disabled style, and the restriction combo is
            // switched off, for boxes 33, 34, 37.1 and 37.2. All other items get the editable
            // style. If the resource is not a Style, the styles are left as they were.
            if (goody.IsListGoodys || goody.IsTotalGoody)
            {
                object r = fThis.FindResource("GTDTextEditDisable");
                if ((r != null) && (r is Style))
                {
                    fThis.g33_1.Style = (Style)r;
                    fThis.g33_2.Style = (Style)r;
                    fThis.g33_3.Style = (Style)r;
                    fThis.CB_g33_2_2.Style = (Style)r;
                    fThis.CB_g33_2_2.IsEnabled = false;
                    fThis.g33_2_3.Style = (Style)r;
                    fThis.g34.Style = (Style)r;
                    fThis.g37_1.Style = (Style)r;
                    fThis.g37_2.Style = (Style)r;
                }
            }
            else
            {
                object r = fThis.FindResource("GTDTextEdit");
                if ((r != null) && (r is Style))
                {
                    fThis.g33_1.Style = (Style)r;
                    fThis.g33_2.Style = (Style)r;
                    fThis.g33_3.Style = (Style)r;
                    fThis.CB_g33_2_2.Style = (Style)r;
                    fThis.CB_g33_2_2.IsEnabled = true;
                    fThis.g33_2_3.Style = (Style)r;
                    fThis.g34.Style = (Style)r;
                    fThis.g37_1.Style = (Style)r;
                    fThis.g37_2.Style = (Style)r;
                }
            }
        }

        private void g37_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The check reads the current item rather than the sender. When G37_2 becomes "21"
            // while G37_1 is "40", a modal window opens with the item's G31.StoimSyr, and the
            // value is written back only if the window returns true.
            if (e.PropertyName == "G37_2" && DataSource.Goodys[fGoodyIndex].G37.G37_2 == "21" && DataSource.Goodys[fGoodyIndex].G37.G37_1 == "40")
            {
                var wnd = new GTD.StoimSyrWindow(DataSource.Goodys[fGoodyIndex].G31.StoimSyr) { Owner = LayerManager.Owner };
                if (wnd.ShowDialog() == true)
                {
                    DataSource.Goodys[fGoodyIndex].G31.StoimSyr = wnd.StoimSyr;
                }
            }
        }

        private void goody_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // BeginInvoke queues the focus move on g33_3 to run after the current property-change
            // handling has finished, instead of inside it.
            if (e.PropertyName == "GoodsTNVEDCode")
                Dispatcher.BeginInvoke(new SetFocusDelegate(g33_3.Focus));
        }

        #region ==== G31 ====

        private void linkG31_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the keyboard-focus handler with null arguments; that handler decides what to
            // open from Keyboard.FocusedElement.
            canvasG31_GotKeyboardFocus(null, null);
        }

        private async void linkG33_Click(object sender, RoutedEventArgs e)
        {
            // List-goods items do nothing. Otherwise the TNVED tree dialog for the document date
            // opens with a minimum code length of 10 and the current code preselected. After a
            // successful pick, focus moves on to g33_2.
            if (DataSource.Goodys[GoodyIndex].IsListGoodys)
                return;
            DateTime dat = GTDService.GetDocumentDate(DataSource);
            var dic = BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictionaryName.Spr_Tnved, dat);
            var w = dic.NewWindow();
            ((dlgTnvedTree)w).MinLength = 10;
            ((dlgTnvedTree)w).CodeToSelect = g33_1.Text;
            bool retval = await dic.ExecWindowed(DataSource.Goodys[GoodyIndex], w, false);
            if (retval)
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g33_2);
        }

        #endregion

        #region ==== G34 ====

        private void linkG34_Click(object sender, RoutedEventArgs e)
        {
            // Total and list-goods items do nothing. Otherwise the country dictionary for the
            // document date edits OriginCountry in place, and a true result moves focus to g35.
            if (DataSource.Goodys[GoodyIndex].IsTotalGoody || DataSource.Goodys[GoodyIndex].IsListGoodys)
                return;
            DateTime dat = GTDService.GetDocumentDate(DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictionaryName.Spr_Country, dat).Exec(DataSource.Goodys[GoodyIndex].OriginCountry, null))
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g35);
        }

        #endregion

        #region ==== G37 ====

        private void linkG37_Click(object sender, RoutedEventArgs e)
        {
            // Unlike box 34, there is no item-type guard here. The procedure dictionary edits G37
            // directly, and a true result moves focus to g38.
            DateTime dat = GTDService.GetDocumentDate(DataSource);
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictionaryName.Spr_Procedure, dat).Exec(DataSource.Goodys[GoodyIndex].G37, null))
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g38);
        }

        #endregion

        #region ==== G44 ====

        private void linkG44_Click(object sender, RoutedEventArgs e)
        {
            canvasG44_GotKeyboardFocus(null, null);
        }

        private void Open44()
        {
            // A DT.Resolution of 2 selects the R2 editor, and every other value uses the first
            // editor.
            if (DataSource.DT.Resolution == 2)
            {
                OpenG44ResolutionTwo();
                return;
            }

            OpenG44ResolutionOne();
        }

        private void OpenG44ResolutionOne()
        {
            eG44_ e44 = new eG44_();
            // The editor's DataSource is bound one-way to the current item's G44. The layer opens
            // 10 px right of and below borderG44's canvas position, anchored to g44, with focus
            // placed in the document-mode field.
            Binding b = new Binding("G44"); b.Source = DataSource.Goodys[GoodyIndex]; b.Mode = BindingMode.OneWay;
            e44.SetBinding(eG44_.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG44) + 10, (int)Canvas.GetTop(borderG44) + 10, e44, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e44), e44.ePresentedDocumentModeCode);
        }

        private void OpenG44ResolutionTwo()
        {
            GTD.R2.G44Components.eG44_R2 e44 = new GTD.R2.G44Components.eG44_R2();
            Binding b = new Binding("G44"); b.Source = DataSource.Goodys[GoodyIndex]; b.Mode = BindingMode.OneWay;
            e44.SetBinding(GTD.R2.G44Components.eG44_R2.DataSourceProperty, b);
            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG44) + 10, (int)Canvas.GetTop(borderG44) + 10, e44, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e44), e44.ePresentedDocumentModeCode);
        }

        private void canvasG44_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Nothing happens while the layer manager is in DoBack. When the link has focus, the
            // editor opens. When g44 has focus, it opens only if neither G44 editor is already the
            // active layer. Focus anywhere else opens nothing.
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG44)
                {
                    Open44();
                    return;
                }
                FrameworkElement el = (FrameworkElement)Keyboard.FocusedElement;
                if (el == g44)
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof(eG44_) && fLayerManager.ActiveLayer.GetType() != typeof(GTD.R2.G44Components.eG44_R2))
                        Open44();
                }
            }
        }

        #endregion

        #region ==== G31 ====

        private void Open31()
        {
            // This method carries its own DoBack and active-layer guard, unlike Open44 and Open43,
            // so a direct call also cannot stack a second eG31.
            if (!LayerManager.DoBack && LayerManager.ActiveLayer.GetType() != typeof(eG31))
            {
                eG31 g31 = new eG31();
                Binding b = new Binding("G31"); b.Source = DataSource.Goodys[GoodyIndex]; b.Mode = BindingMode.OneWay;
                g31.SetBinding(eG31.DataSourceProperty, b);
                // The local g31 shadows the field, so this.g31 is the text box the layer is
                // anchored to.
                LayerManager.AddLayer((int)Canvas.GetLeft(borderG31) + 10, (int)Canvas.GetTop(borderG31) + 10, g31, this.g31);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(g31), g31.eGoodsGroupDescription);
            }
        }

        private void canvasG31_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Follows the same rules as the G44 handler: a focused link always opens the editor,
            // while a focused g31 opens it only if eG31 is not already active.
            if (!LayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG31)
                {
                    Open31();
                    return;
                }
                FrameworkElement el = (FrameworkElement)Keyboard.FocusedElement;
                if (el == g31)
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof(eG31))
                        Open31();
                }
            }
        }
        #endregion

        #region ==== G47 ====
        //упаковка

        private void linkG447_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the box 47 link takes the same path as the grid gaining keyboard focus.
            GridG47_GotKeyboardFocus(null, null);
        }

        private void canvasG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }
        #endregion

        #region ==== UpGoody & DownGoody===
        private void bNextGoody_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the last item, Count-1.
            if (GoodyIndex < DataSource.Goodys.Count - 1)
                GoodyIndex++;
        }

        private void bPriorGoody_Click(object sender, RoutedEventArgs e)
        {
            // Stops at index 1, so index 0 stays out of reach, matching the combo and its
            // validation.
            if (GoodyIndex > 1)
                GoodyIndex--;
        }
        #endregion

        #region ==== G43 ====

        private void linkG43_Click(object sender, RoutedEventArgs e)
        {
            canvasG43_GotKeyboardFocus(null, null);
        }

        private void Open43()
        {
            eG43 e43 = new eG43();
            Binding b = new Binding("G43"); b.Source = DataSource.Goodys[GoodyIndex]; b.Mode = BindingMode.OneWay;
            e43.SetBinding(eG43.DataSourceProperty, b);

            // The net offset is 90 px to the left: with borderG43 at Left 300, the layer opens at
            // 210, 10 px below the border's top.
            fLayerManager.AddLayer((int)Canvas.GetLeft(borderG43) + 10 - 100, (int)Canvas.GetTop(borderG43) + 10, e43, g43_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e43), e43.eCodeM);
        }

        private void canvasG43_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG43)
                {
                    Open43();
                    return;
                }
                FrameworkElement el = (FrameworkElement)Keyboard.FocusedElement;
                // Here the focused element's DataContext is compared with g43_1, not the element
                // itself.
                if (el.DataContext == g43_1)
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof(eG43))
                        Open43();
                }
            }
        }

        #endregion

        private void GridG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Unlike the other boxes, this does not look at which element has focus. It opens eG47
            // unless the manager is in DoBack or eG47 is already the active layer.
            if (!fLayerManager.DoBack)
            {
                if (fLayerManager.ActiveLayer.GetType() != typeof(eG47))
                {
                    eG47 eg47_ = new eG47();
                    Binding b = new Binding("G47"); b.Source = DataSource.Goodys[GoodyIndex]; b.Mode = BindingMode.OneWay;
                    eg47_.SetBinding(eG47.DataSourceProperty, b);

                    fLayerManager.AddLayer((int)Canvas.GetLeft(borderG47) + 10, (int)Canvas.GetTop(borderG47) + 10, eg47_, GridG47);
                }
            }
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // On Return, g33_1 jumps to g33_3 and g33_3 jumps to g31. Any other sender moves to
            // the next element in tab order. The g33_1 branch does not mark the key as handled.
            if (e.Key == Key.Return)
            {
                if (sender == g33_1)
                {
                    // lockFocusG33_3 is true only while this Focus call runs, so a g33_3_LostFocus
                    // raised inside the call returns early.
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
                    ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }
            // F2 opens the pop-up editor or dictionary that belongs to the sending box.
            if (e.Key == Key.F2)
            {
                OpenGraf(sender);
            }
        }

        /// <summary>
        /// Maps the sending editor to its link handler. Each check is independent, and a sender
        /// that is not listed opens nothing.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == g34)
                linkG34_Click(null, null);
            if (sender == g37_1 || sender == g37_2 || sender == g37_3)
                linkG37_Click(null, null);
            if (sender == g31)
                linkG31_Click(null, null);
            if (sender == g44)
                linkG44_Click(null, null);
            if (sender == g43_1 || sender == g43_2)
                linkG43_Click(null, null);
            if (sender == GridG47 || sender == ViewG47)
                linkG447_Click(null, null);
            if (sender == gTypeCorrect)
                linkTypeCorrect_Click(null, null);
        }


        private void linkTypeCorrect_Click(object sender, RoutedEventArgs e)
        {
            // The current TypeCorrect value is wrapped so the dictionary can edit it. That
            // dictionary is fetched without a date, and the value is written back only when Exec
            // returns true.
            var data = new TypeKTSCorrection(null) { Value = DataSource.Goodys[GoodyIndex].TypeCorrect };
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictionaryName.Dic_TypeKTS).Exec(data, null))
            {
                DataSource.Goodys[GoodyIndex].TypeCorrect = data.Value;
            }
        }

        private void linkDopCodes_Click(object sender, RoutedEventArgs e)
        {
            // Total and list-goods items do nothing. The additional-code picker is built from the
            // TNVED record that matches the code in g33_1 on the document date. A confirmed row is
            // assigned to the item, and a message is shown when there is no record or no code
            // tree.
            if (DataSource.Goodys[GoodyIndex].IsTotalGoody || DataSource.Goodys[GoodyIndex].IsListGoodys)
                return;

            DateTime dat = GTDService.GetDocumentDate(DataSource);
            sprTnved spr = (sprTnved)BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictionaryName.Spr_Tnved, dat);
            sprTnvedTree tnved = spr.GetTnvedRecByCode(g33_1.Text, false);
            if (tnved != null)
            {
                if (tnved.DopCodesTree != null)
                {
                    var wnd = new Broker.SprDlg.DlgTnvedDopCodes(g33_1.Text, tnved.DopCodesTree) { Owner = this.LayerManager.Owner };
                    if ((bool)wnd.ShowDialog())
                        DataSource.Goodys[GoodyIndex].Assign(wnd.SelectedRow);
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

        private void g33_3_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of each text input is checked: "7" passes, while "a" is
            // marked handled and dropped.
            if (!string.IsNullOrEmpty(e.Text) && !char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        bool lockFocusG33_3 = false;

        /// <summary>
        /// Unless locked, the additional-code picker opens when the TNVED code has a non-empty code
        /// tree and the text in g33_3 is not found among those codes. linkDopCodes_Click repeats
        /// the lookup itself.
        /// </summary>
        private void g33_3_LostFocus(object sender, RoutedEventArgs e)
        {
            if (lockFocusG33_3)
                return;
            DateTime dat = GTDService.GetDocumentDate(DataSource);
            sprTnved spr = (sprTnved)BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictionaryName.Spr_Tnved, dat);
            sprTnvedTree tnved = spr.GetTnvedRecByCode(g33_1.Text, false);
            if ((tnved != null) && (tnved.DopCodesTree != null) && (tnved.DopCodesTree.Count > 0) && (spr.GetTnvedDopCodeRec(g33_1.Text, g33_3.Text) == null))
            {
                linkDopCodes_Click(null, null);
            }
        }

        private void Classificator_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            OpenClassificator();
        }

        public void OpenClassificator()
        {
            // Resolution is read from DataSource.MainObject cast to BrokerDataClasses.GTD, not
            // from DT as in Open44. A value of 2 selects the R2 selector.
            bool gtdR2 = ((BrokerDataClasses.GTD)DataSource.MainObject).Resolution == 2;
            if (gtdR2)
            {
                OpenClassificatorResolutionTwo();
                return;
            }

            OpenClassificatorResolutionOne();
        }

        private void OpenClassificatorResolutionOne()
        {
            // The selector receives the item's RestrictionSign object, and the dialog result is
            // not read here.
            RestrictionSignSelector dlg = new RestrictionSignSelector(DataSource.Goodys[fGoodyIndex].RestrictionSign, false);
            dlg.ShowDialog();
        }

        private void OpenClassificatorResolutionTwo()
        {
            // Same as above, but with the R2 selector and true as its second argument.
            RestrictionSignSelectorR2 dlg = new RestrictionSignSelectorR2(DataSource.Goodys[fGoodyIndex].RestrictionSign, true);
            dlg.ShowDialog();
        }

        #region ==== G32_2 ====

        private void G32_2_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace or Delete clears the whole g32_2 selection to null, and through the
            // two-way binding this also clears g32_2 on the item.
            if (e.Key == Key.Back || e.Key == Key.Delete)
                (sender as ComboBoxEdit).EditValue = null;
        }

        #endregion
        /// <summary>
        /// Matches the signature of UIElement.Focus, with no arguments and a bool result, so
        /// goody_PropertyChanged can queue it through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate bool SetFocusDelegate();
    }
}
