/*
 * Backs a WPF form for editing customs declaration goods lines, one line at a time, on a
 * DevExpress editor panel. Setting the DataSource dependency property subscribes to the document,
 * binds the line selector and builds a label map, and this map gives both the selector's entries
 * and the Next/Prior order. Changing GoodyIndex rebinds every field editor to the chosen line and
 * locks or unlocks the classification fields for total and list lines. Link clicks, F2 and
 * keyboard focus open dictionary windows or pop-up layers through the shared LayerManager. The
 * layer manager must be assigned before any of those paths runs.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using Broker.GTD;
using Broker.SprDlg;
using BrokerDataClasses.KTS;
using BaseDict;
using BrokerDataClasses;
using System.Windows.Data;
using System.Globalization;
using RepoLibrary;
using BrokerDataClasses.Spr;

namespace Broker.KTS
{
    public partial class KTSGoodsList : UserControl, INotifyPropertyChanged
    {        
        /// <summary>
        /// Host for the pop-up editors of fields 31, 43 and 44. The Open methods and the focus
        /// handlers dereference it without a null check.
        /// </summary>
        protected LayerManager fLayerManager;

        public KTSGoodsList()
        {
            // Exactly one of the two field 33 restriction editors gets the disabled style: the
            // text box when G33PrintC is false, the combo otherwise. DoLinkGoody still binds both
            // of them.
            InitializeComponent();
            if (!AppData.Properties.G33Property.G33PrintC)
            {
                g33_2_2.Style = (Style)TryFindResource("GTDTextEditDisable");
            }
            else
            {
                CB_g33_2_2.Style = (Style)TryFindResource("GTDTextEditDisable");
            }
            CB_g33_2_2.ItemsSource = AppData.Dictionarys.GetDictionary(55).List;
        }

        /// <summary>
        /// The Open31 path reads this property, while the other paths read fLayerManager directly.
        /// Both go to the same field.
        /// </summary>
        public LayerManager LayerManager 
        {
            get { return fLayerManager; }
            set { fLayerManager = value; }
        }
        
        /// <summary>
        /// Holds the KTS2 document being edited. Assigning it runs DataSourceChanged, which
        /// performs all setup of the instance.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;    
        
        /// <summary>
        /// Registering the metadata with a change callback means each new DataSource value, set in
        /// code or by a binding, goes through DataSourceChanged.
        /// </summary>
        static KTSGoodsList()
        {
            FrameworkPropertyMetadata metaDataSource = 
                new FrameworkPropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty =
              DependencyProperty.Register("DataSource", typeof(KTS2), typeof(KTSGoodsList), metaDataSource);
        }
        public KTS2 DataSource
        {
            get { return GetValue(DataSourceProperty) as KTS2; }
            set { SetValue(DataSourceProperty, value); }
        }

        private static KTSGoodsList fThis;

        private static void DataSourceChanged(DependencyObject sender, 
            DependencyPropertyChangedEventArgs e)
        {
            // fThis is static, so it holds the control whose DataSource was set last. DoObespech
            // and DoLinkGoody style and bind the editors of their own instance.
            fThis = sender as KTSGoodsList;
            // A null or non-KTS2 value does nothing here, so the control keeps its old bindings
            // and label map.
            KTS2 newValue = e.NewValue as KTS2;

            if (newValue != null && fThis != null)
            {
               newValue.ListGoodys.ListChanged += new ListChangedEventHandler(fThis.ListGoodys_ListChanged);
               newValue.PropertyChanged += new PropertyChangedEventHandler(fThis.data_PropertyChanged);               
               // Order matters. DoObespech reads DataSource, and GoodyIndex = 0 binds the editors
               // to the first list line. FillComboGoodyNums runs last, so the selector ends up
               // showing the label map built from the new document.
               fThis.DoObespech();
               fThis.GoodyIndex = 0;
               Binding bSG = new Binding("GoodyIndexStr");
               bSG.Source = fThis;
               bSG.Mode = BindingMode.TwoWay;
               // Two-way: picking a label in eSelectedGoody writes GoodyIndexStr, which looks up
               // the list index and sets GoodyIndex.
               fThis.eSelectedGoody.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, bSG);
               fThis.FillComboGoodyNums();
            }
        }

        /// <summary>
        /// Reacts to document-level changes. DoLinkGoody also calls it with a null sender, so the
        /// g42 decoration is refreshed whenever the current line changes.
        /// </summary>
        void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "G1_1")
            {
                DoObespech();
            }
            if (e.PropertyName == "g42GratisDelivery" || e.PropertyName == "Goodys")
            {
                // The strikethrough is read from the currently selected line, whichever line
                // raised the change.
                g42.TextDecorations = ((BrokerDataClasses.KTS.KTSGoody2)DataSource.ListGoodys[fGoodyIndex]).g42GratisDelivery ?
                    TextDecorations.Strikethrough : null;
            }
        }
        /// <summary>
        /// Field 45.2 (PreviousCustomsCost) is shown as editable only when the document's
        /// IsObespech flag is true. The check reruns whenever G1_1 changes.
        /// </summary>
        public void DoObespech()
        {
            Style notObespechStyle = (Style)this.FindResource("NumericEditDisable");
            Style obespechStyle = (Style)this.FindResource("GTDTextEdit");
            if (!DataSource.IsObespech)
            {
                g45_2.Style = notObespechStyle;               
            }
            else
            {
                g45_2.Style = obespechStyle;               
            }
        }

        /// <summary>
        /// Display order of goods lines. Each entry holds a list index (Index), a selector label
        /// (Gnum) and a sort key (Fin). GoodyIndexStr and the Next/Prior buttons all read this
        /// array.
        /// </summary>
        private GnumToIndex[] _numTOinx;
        /// <summary>
        /// Обновление комбика выбора номера товара
        /// </summary>
        void ListGoodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only additions and deletions rebuild the labels. Edits to an existing line, such as
            // a changed GoodyNum, leave the selector as it is.
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
            {
                FillComboGoodyNums();
            }
        }

        /// <summary>
        /// Builds the label map. Total lines are sorted by GoodyNum, and each list line is labelled
        /// with its total's number plus a running counter. For example, two lines under total 3
        /// become "3. 1" and "3. 2", and a line under total 5 becomes "5. 1".
        /// </summary>
        private void FillComboGoodyNums()
        {
            if (DataSource != null)
            {
                int total = DataSource.ListGoodys.Count;
                _numTOinx = new GnumToIndex[total];
                eSelectedGoody.Items.Clear();
                // The counter field i starts fresh on these new objects at each rebuild. Because
                // tgs holds references, the increment below carries over from one line to the
                // next.
                totGoodis_num_id[] tgs = DataSource.Goodys.Where(s => s.IsTotalGoody).OrderBy(s => s.GoodyNum)
                    .Select(d => new totGoodis_num_id{id=d.ID, num=d.GoodyNum}).ToArray();
                for (int i = 0; i < total; i++)
                {
                    KTSGoody2 gd = (KTSGoody2)DataSource.ListGoodys[i];
                    _numTOinx[i].Index = i;

                    // Lines whose TotalGoodyID matches no total keep an unset Gnum and Fin.
                    totGoodis_num_id tgi = tgs.FirstOrDefault(s => s.id == gd.TotalGoodyID);
                    if (tgi != null)
                    {
                        tgi.i++;
                        _numTOinx[i].Gnum = tgi.num.ToString(CultureInfo.InvariantCulture) + ". " + tgi.i.ToString();
                        _numTOinx[i].Fin = tgi.num + tgi.i / 100000;
                    }
                }
                // OrderBy is a stable sort, so entries with equal Fin keep their list order.
                _numTOinx = _numTOinx.OrderBy(s => s.Fin).ToArray();
                eSelectedGoody.ItemsSource = _numTOinx.Select(s => s.Gnum).ToArray();
                eSelectedGoody.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Enter in the selector moves focus to bPriorGoody and back. The selector goes through a
        /// lost-focus and got-focus cycle without the user leaving it.
        /// </summary>
        private void eSelectedNum_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                bPriorGoody.Focus();
                eSelectedGoody.Focus();
            }
        }

        /// <summary>
        /// A new selection goes through the same focus round-trip as pressing Enter.
        /// </summary>
        private void eSelectedNum_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            bPriorGoody.Focus();
            eSelectedGoody.Focus();
        }

        private void eSelectedNum_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
        }

        /// <summary>
        /// Zero-based position of the current line in DataSource.ListGoodys. It is written only
        /// through the GoodyIndex setter, which also rebinds the editors.
        /// </summary>
        private int fGoodyIndex;
        /// <summary>
        /// Номер текущей графы товара из eSelectedGoody
        /// </summary>
        public int GoodyNum
        {
            get { return fGoodyIndex + 1; }
            set
            {
                // GoodyIndex raises its own notifications first, so GoodyNum is announced after
                // GoodyIndex and GoodyIndexStr.
                GoodyIndex = value - 1;
                DoPropertyChange("GoodyNum");
            }
        }

        public string GoodyIndexStr
        {
            get
            {
                // Before the first FillComboGoodyNums, the selector is shown a single space.
                if (_numTOinx != null)
                {
                    return _numTOinx.FirstOrDefault(s => s.Index == fGoodyIndex).Gnum;
                }
                return " ";
            }
            set
            {
                // The first entry whose label matches the text decides the line. This setter
                // assumes the label map has already been built.
                GoodyIndex =_numTOinx.FirstOrDefault(s => s.Gnum == value).Index;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies the bindings that use this control as their source, chiefly the two-way
        /// selector binding on GoodyIndexStr.
        /// </summary>
        protected void DoPropertyChange(string property)
        {
            // Если есть хоть один элемент подписанный на это событие.
            if (PropertyChanged != null)
            {
                // Генерируем событие вызывая всех подписчиков.
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }        

        /// <summary>
        /// Активный товар в KTS
        /// </summary>
        public int GoodyIndex
        {
            get { return fGoodyIndex; }
            set
            {                
                // The field is stored before the editors are rebound. DoLinkGoody and the handlers
                // it triggers read GoodyIndex and fGoodyIndex, so they already see the new line.
                fGoodyIndex = value;
                // Requires a non-null DataSource and an index inside ListGoodys. No range check is
                // made here.
                DoLinkGoody(DataSource.ListGoodys[fGoodyIndex]);
                DoPropertyChange("GoodyIndex");
                DoPropertyChange("GoodyIndexStr");
            }
        }
        /// <summary>
        /// Привязка данных к контролам текущего товара
        /// </summary>
        /// <param name="goody">Текущий Товар</param>
        private void DoLinkGoody(KTSGoody2 goody)
        {
            KTSGoodsList fThis = this;
            // One print template serves both highlight text boxes, g31 and g44, which get their
            // own component names below.
            PrintTemplate RepotPrintTemplate = AppData.Report.GetTemplate(15);

            Binding b = new Binding("TypeCorrect");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.gTypeCorrect.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);


            b = new Binding("StringValue");
            // The source is the G31 object read at this moment. If another object is later put in
            // its place, the binding keeps the old one until the next DoLinkGoody.
            b.Source = goody.G31;
            b.Mode = BindingMode.TwoWay;
            fThis.g31.PrintTemplate = RepotPrintTemplate;
            fThis.g31.ComponentName = "g31_1";
            fThis.g31.AddedText = PrintGTD.AddedText;
            fThis.g31.SetBinding(HLTextBox.TextProperty, b);

            // One-way: the line number is shown but cannot be edited here.
            b = new Binding("GoodyNum");
            b.Source = goody;
            b.Mode = BindingMode.OneWay;
            fThis.g32_1.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("g32_2");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g32_2.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("GoodsTNVEDCode");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g33_1.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("TnvedDopCode");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g33_3.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("g33_1_2");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g33_2_2.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("RestrictionSign");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.CB_g33_2_2.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("g33_1_3");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g33_2_3.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("g33_1_1");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g33_2.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("Code");
            b.Source = goody.OriginCountry;
            b.Mode = BindingMode.TwoWay;
            fThis.g34.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("GrossWeightQuantity");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g35.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            b = new Binding("RegimeCode");
            // Field 37.1 shows the procedure code of the whole document, reached through the
            // line's MainObject, not a per-line value.
            b.Source = ((KTS2)goody.MainObject).Regime;
            b.Mode = BindingMode.OneWay;
            fThis.g37_1.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("G37_2");
            b.Source = goody.G37;
            b.Mode = BindingMode.TwoWay;
            fThis.g37_2.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("G37_3");
            b.Source = goody.G37;
            b.Mode = BindingMode.TwoWay;
            fThis.g37_3.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("NetWeightQuantity");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g38.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            b = new Binding("CountValue");
            b.Source = goody.G41;
            b.Mode = BindingMode.TwoWay;
            fThis.g41_1.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            b = new Binding("Code");
            // One-way display of the measurement unit code. The quantity next to it (g41_1) stays
            // two-way.
            b.Source = goody.G41.Name;
            b.Mode = BindingMode.OneWay;
            fThis.g41_2.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("InvoicedCost");
            b.Source = goody;
            b.Mode = BindingMode.TwoWay;
            fThis.g42.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);
            // The strikethrough on g42 depends on the line, so it is reapplied right after g42 is
            // rebound.
            fThis.data_PropertyChanged(null, new PropertyChangedEventArgs("g42GratisDelivery"));

            b = new Binding("CodePlase");
            b.Source = goody.G43;
            b.Mode = BindingMode.TwoWay;
            // Field 43 writes to its source on each change, not on losing focus.
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            fThis.g43_1.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("CodeR");
            b.Source = goody.G43;
            b.Mode = BindingMode.TwoWay;
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            fThis.g43_2.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, b);

            b = new Binding("StringValue");
            b.Source = goody.G44;
            b.Mode = BindingMode.TwoWay;
            fThis.g44.PrintTemplate = RepotPrintTemplate;
            fThis.g44.ComponentName = "g44_1";
            fThis.g44.AddedText = PrintGTD.AddedText;
            fThis.g44.SetBinding(HLTextBox.TextProperty, b);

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

            // Removing the handler before adding it keeps a single subscription on a line that is
            // selected again. Handlers from earlier lines stay attached, but goody_PropertyChanged
            // only moves focus.
            goody.PropertyChanged -= new PropertyChangedEventHandler(goody_PropertyChanged);
            goody.PropertyChanged += new PropertyChangedEventHandler(goody_PropertyChanged);

            // Total lines and list lines get the classification fields disabled: code, extra code,
            // restriction combo, country and procedure. Ordinary lines get them back. g33_2_2 is
            // not part of this toggle.
            if (goody.IsListGoodys || goody.IsTotalGoody)
            {                
                object resource = fThis.FindResource("GTDTextEditDisable");
                if (resource != null && resource is Style)
                {
                    fThis.g33_1.Style = (Style)resource;
                    fThis.g33_2.Style = (Style)resource;
                    fThis.g33_3.Style = (Style)resource;
                    fThis.CB_g33_2_2.Style = (Style)resource;
                    fThis.CB_g33_2_2.IsEnabled = false;
                    fThis.g33_2_3.Style = (Style)resource;
                    fThis.g34.Style = (Style)resource;
                    fThis.g37_1.Style = (Style)resource;
                    fThis.g37_2.Style = (Style)resource;
                }
            }
            else
            {
                object resource = fThis.FindResource("GTDTextEdit");
                if (resource != null && resource is Style)
                {
                    fThis.g33_1.Style = (Style)resource;
                    fThis.g33_2.Style = (Style)resource;
                    fThis.g33_3.Style = (Style)resource;
                    fThis.CB_g33_2_2.Style = (Style)resource;
                    fThis.CB_g33_2_2.IsEnabled = true;
                    fThis.g33_2_3.Style = (Style)resource;
                    fThis.g34.Style = (Style)resource;
                    fThis.g37_1.Style = (Style)resource;
                    fThis.g37_2.Style = (Style)resource;
                }
            }
        }

        /// <summary>
        /// Matches UIElement.Focus, which returns bool, so Focus can be queued through the
        /// Dispatcher.
        /// </summary>
        private delegate bool SetFocusDelegate();
        /// <summary>
        /// Смена кода
        /// </summary>
        private void goody_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GoodsTNVEDCode")
            {
                // Queued with BeginInvoke, so focus moves to the extra code field only after the
                // current change notification has finished.
                this.Dispatcher.BeginInvoke(new SetFocusDelegate(g33_3.Focus), null);
            }
        }

        #region Пути в графах
        /// <summary>
        /// Графа 31 Коды страны и описание товара
        /// </summary>
        private void linkG31_Click(object sender, RoutedEventArgs e)
        {
            // The handler ignores its arguments, so null is passed and the link click takes the
            // same open path as focusing field 31.
            canvasG31_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Графа 33 Код ТНВЭД
        /// </summary>
        private async void linkG33_Click(object sender, RoutedEventArgs e)
        {
            // Total and list lines carry no editable code, so no picker opens for them.
            if (DataSource.ListGoodys[GoodyIndex].IsTotalGoody || DataSource.ListGoodys[GoodyIndex].IsListGoodys)
            {
                return;
            }
            // The code tree is filtered by the document's calculation date, so only codes valid on
            // that date can be picked.
            DateTime dateFilter = DataSource.DateCalculate;

            BaseDictionary dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(7, dateFilter);
            BaseDictWindow w = dict.NewWindow();
            (w as dlgTnvedTree).MinLength = 10;
            (w as dlgTnvedTree).CodeToSelect = g33_1.Text;
            // The picker works on the current line object itself. A true result means a code was
            // chosen, and focus then goes on to field 33.2.
            bool b = await dict.ExecWindowed(DataSource.ListGoodys[GoodyIndex], w);
            if (b)
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g33_2);
            }
        }

        /// <summary>
        /// Графа 34 Страна происхождения
        /// </summary>
        private void linkG34_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.ListGoodys[GoodyIndex].IsTotalGoody || DataSource.ListGoodys[GoodyIndex].IsListGoodys)
            {
                return;
            }
            BaseDictionary dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(1);
            // The country dictionary edits OriginCountry in place. On confirmation, focus goes on
            // to gross weight (field 35).
            if (dict.Exec(DataSource.ListGoodys[GoodyIndex].OriginCountry))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g35);
            }
        }

        /// <summary>
        /// Таможенные процедуры
        /// </summary>
        private void linkG37_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the code and country pickers, this runs for total and list lines too. It is
            // filtered by the declaration number's date.
            BaseDictionary dict = AppData.Dictionarys.GetDictionary(9, DataSource.DTNumber.Date);
            if (dict.Exec(DataSource.ListGoodys[GoodyIndex].G37))
            {               
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g38);
            }
        }        

        /// <summary>
        /// Графа 44 - Документы
        /// </summary>
        private void linkG44_Click(object sender, RoutedEventArgs e)
        {
            canvasG44_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Графа 43 - Маркировка
        /// </summary>
        private void linkG43_Click(object sender, RoutedEventArgs e)
        {
            canvasG43_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Открытие окна документов графы 44. В зависимости от режима выбирает версия алгоритма.
        /// </summary>
        private void Open44()
        {
            // A document Resolution of 2 uses the R2 documents editor. Every other value,
            // including 0, uses the first version.
            if (DataSource.DT.Resolution == 2)
            {
                OpenG44ResolutionTwo();
                return;
            }

            OpenG44ResolutionOne();
        }


        /// <summary>
        /// Версия алгоритма один
        /// </summary>
        private void OpenG44ResolutionOne()
        {
            // The one-way binding hands the editor the line's G44 object. The editor changes that
            // object itself, not the binding.
            eG44_ e = new eG44_();
            Binding b = new Binding("G44");
            b.Source = DataSource.ListGoodys[GoodyIndex];
            b.Mode = BindingMode.OneWay;
            e.SetBinding(eG44_.DataSourceProperty, b);

            // The layer opens 10 px right of and below the border's Canvas position, and g44 is
            // passed along with it.
            fLayerManager.AddLayer((int)(double)borderG44.GetValue(Canvas.LeftProperty) + 10,
                                         (int)(double)borderG44.GetValue(Canvas.TopProperty) + 10, e, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.ePresentedDocumentModeCode);
        }


        /// <summary>
        /// Версия алгоритма два
        /// </summary>
        private void OpenG44ResolutionTwo()
        {
            var e = new Broker.GTD.R2.G44Components.eG44_R2();
            Binding b = new Binding("G44");
            b.Source = DataSource.ListGoodys[GoodyIndex];
            b.Mode = BindingMode.OneWay;
            e.SetBinding(Broker.GTD.R2.G44Components.eG44_R2.DataSourceProperty, b);

            // Same placement and same anchor field as the first version, so both editors appear at
            // one spot.
            fLayerManager.AddLayer((int)(double)borderG44.GetValue(Canvas.LeftProperty) + 10,
                                         (int)(double)borderG44.GetValue(Canvas.TopProperty) + 10, e, g44);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.ePresentedDocumentModeCode);
        }

        /// <summary>
        /// Opens the documents editor when focus lands on its link or on g44. While DoBack is set,
        /// nothing opens.
        /// </summary>
        private void canvasG44_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack)
            {
                return;
            }

            if (Keyboard.FocusedElement == linkG44)
            {
                Open44();
                return;
            }

            FrameworkElement f = (FrameworkElement)Keyboard.FocusedElement;
            // A second documents editor is not stacked on top of one that is already active, in
            // either version.
            if ((f == g44) && (fLayerManager.ActiveLayer.GetType() != typeof(eG44_)) && (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.R2.G44Components.eG44_R2)))
            {
                Open44();
            }
        }
        #endregion

        /// <summary>
        /// Открытие окна описания товара графы 31.
        /// </summary>
        private void Open31()
        {
            // Guards against reopening eG31 while it is the active layer or while DoBack is set.
            if (LayerManager.DoBack || (LayerManager.ActiveLayer.GetType() == typeof(eG31)))
            {
                return;
            }
            eG31 e = new eG31();
            Binding b = new Binding("G31");
            b.Source = DataSource.ListGoodys[GoodyIndex];
            b.Mode = BindingMode.OneWay;
            e.SetBinding(Broker.GTD.eG31.DataSourceProperty, b);

            LayerManager.AddLayer((int)(double)borderG31.GetValue(Canvas.LeftProperty) + 10,
                                         (int)(double)borderG31.GetValue(Canvas.TopProperty) + 10, e, g31);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.eGoodsGroupDescription);
        }


        private void canvasG31_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (LayerManager.DoBack)
            {
                return;
            }

            if (Keyboard.FocusedElement == linkG31)
            {
                Open31();
                return;
            }

            FrameworkElement f = (FrameworkElement)Keyboard.FocusedElement;
            // This is the same guard Open31 applies. It is checked here before calling Open31.
            if ((f == g31) && (fLayerManager.ActiveLayer.GetType() != typeof(eG31)))
            {
                Open31();
            }
        }

        private void canvasG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void bNextGoody_Click(object sender, RoutedEventArgs e)
        {            
            // The loop stops one short of the end, so on the last line the button does nothing.
            // The lines are matched by index, as lines outside any total share a null label.
            for (int i = 0; i < _numTOinx.Length-1; i++)
            {
                // The entry for the current line is found by list index. Its next entry in sorted
                // order becomes the new line.
                if (_numTOinx[i].Index==fGoodyIndex)
                {
                    GoodyIndex = _numTOinx[i+1].Index;
                    break;
                }
            }
        }

        private void bPriorGoody_Click(object sender, RoutedEventArgs e)
        {
            // Starting at 1 means the first entry in sorted order has no predecessor, so Prior
            // does nothing there.
            for (int i = 1; i < _numTOinx.Length; i++)
            {
                if (_numTOinx[i].Index==fGoodyIndex)
                {
                    GoodyIndex = _numTOinx[i-1].Index;
                    break;
                }
            }
        }

        #region G43_
        private void Open43()
        {
            eG43 e = new eG43();
            Binding b = new Binding("G43");
            b.Source = DataSource.ListGoodys[GoodyIndex];
            b.Mode = BindingMode.OneWay;
            e.SetBinding(eG43.DataSourceProperty, b);

            // The extra -100 shifts this layer left of the border. For example, a border at Left
            // 300 gives a layer at 210.
            fLayerManager.AddLayer((int)(double)borderG43.GetValue(Canvas.LeftProperty) + 10-100,
                                    (int)(double)borderG43.GetValue(Canvas.TopProperty) + 10, e, g43_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(e), e.eCodeM);
        }

        private void canvasG43_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack)
            {
                return;
            }

            if (Keyboard.FocusedElement == linkG43)
            {
                Open43();
                return;
            }

            FrameworkElement f = (FrameworkElement)Keyboard.FocusedElement;
            // Here it is the focused element's DataContext, not the element itself, that is
            // compared with g43_1.
            if ((f.DataContext == g43_1) && (fLayerManager.ActiveLayer.GetType() != typeof(eG43)))
            {
                Open43();
            }
        }
        #endregion

        /// <summary>
        /// Shared key handler of the field editors. Enter moves on to the next field, with fixed
        /// jumps after the code fields, and F2 opens the picker or layer of the sender's field.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            
            if (e.Key == Key.Return)
            {
                if (sender == g33_1)
                {
                    // While the flag is set, g33_3_LostFocus skips its extra code check, so this
                    // focus move cannot open the extra code dialog.
                    lockFocusG33_3 = true;
                    g33_3.Focus();
                    lockFocusG33_3 = false;
                    return;
                }
                if (sender == g33_3)
                {
                    g31.Focus();
                    // Marked handled so that the Enter which moved focus to g31 is not processed
                    // again there.
                    e.Handled = true;
                    return;
                }

                ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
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
        /// Действия в зависимости от выбранного контрола
        /// Открывают лупу
        /// </summary>
        /// <param name="sender"></param>
        private void OpenGraf(object sender)
        {
            // Maps an editor to the link handler of its field. Senders not listed do nothing.
            if (sender == g34)
            {
                linkG34_Click(null, null);
                return;
            }
            if ((sender == g37_1) || (sender == g37_2) || (sender == g37_3))
            {
                linkG37_Click(null, null);
                return;
            }
            if (sender == g31)
            {
                linkG31_Click(null, null);
                return;
            }
            if (sender == g44)
            {
                linkG44_Click(null, null);
                return;
            }
            if ((sender == g43_1) || (sender == g43_2))
            {
                linkG43_Click(null, null);
                return;
            }
            if (sender == gTypeCorrect)
            {
                linkTypeCorrect_Click(null, null);
                return;
            }
        }

        /// <summary>
        /// Подбор варианта корректировки
        /// </summary>
        private void linkTypeCorrect_Click(object sender, RoutedEventArgs e)
        {
            // The current value is wrapped in a correction-type object for the dictionary window,
            // and it is copied back to the line only if the window reports a choice.
            TypeKTSCorrection c = new TypeKTSCorrection(null);
            c.Value = DataSource.ListGoodys[GoodyIndex].TypeCorrect;

            BaseDictionary dict = AppData.Dictionarys.GetDictionary(32);
            if (dict.Exec(c))
            {
                DataSource.ListGoodys[GoodyIndex].TypeCorrect = c.Value;
            }
        }
        /// <summary>
        /// Offers the extra codes of the code now typed in g33_1, read from the date-filtered code
        /// tree.
        /// </summary>
        private void linkDopCodes_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.ListGoodys[GoodyIndex].IsTotalGoody || DataSource.ListGoodys[GoodyIndex].IsListGoodys)
            {
                return;
            }

            DateTime dateFilter = DataSource.DateCalculate;
            sprTnved tn = (sprTnved)AppData.Dictionarys.GetDictionary(7, dateFilter);

            // The lookup uses the editor's text, not the line's stored code.
            sprTnvedTree st = tn.GetTnvedRecByCode(g33_1.Text);
            if (st != null)
            {
                if (st.DopCodesTree != null)
                {

                    DlgTnvedDopCodes dlg = new DlgTnvedDopCodes(g33_1.Text, st.DopCodesTree);
                    dlg.Owner = LayerManager.Owner;
                    // ShowDialog returns a nullable bool, so comparing with true treats both false
                    // and null as cancelled.
                    if (true == dlg.ShowDialog())
                    {
                        // The chosen row is copied into the current line through Assign.
                        DataSource.ListGoodys[GoodyIndex].Assign(dlg.SelectedRow);
                    }
                }
                else
                {
                    MessageBox.Show("Для выбранного кода ТНВЭД не найдены дополнительные коды!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                MessageBox.Show("Выберите код ТНВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }    
        }

        private void g33_3_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of each input chunk is checked. An empty chunk passes.
            if (!string.IsNullOrEmpty(e.Text) && !Char.IsDigit(e.Text[0]))
            {
                e.Handled =true;               
            }
        }

        bool lockFocusG33_3 = false;
        /// <summary>
        /// When leaving field 33.3, the extra code picker opens if the current code has extra codes
        /// and the typed one is not among them. Codes with no extra codes, or an empty list, open
        /// nothing.
        /// </summary>
        private void g33_3_LostFocus(object sender, RoutedEventArgs e)
        {
            if (lockFocusG33_3)
            {
                return;
            }

            DateTime dateFilter = DataSource.DateCalculate;
            sprTnved tn = (sprTnved)AppData.Dictionarys.GetDictionary(7, dateFilter);
            sprTnvedTree st = tn.GetTnvedRecByCode(g33_1.Text);
            if (st != null)
            {
                if (st.DopCodesTree != null && st.DopCodesTree.Count > 0)
                {
                    if (tn.GetTnvedDopCodeRec(g33_1.Text, g33_3.Text) == null)
                    {
                        linkDopCodes_Click(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Back or Delete clears the whole field 32.2 value to null, and the two-way binding passes
        /// that to the line. The key is not marked handled.
        /// </summary>
        private void G32_2_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                (sender as DevExpress.Xpf.Editors.ComboBoxEdit).EditValue = null;
                return;
            }
        }
    }
}
