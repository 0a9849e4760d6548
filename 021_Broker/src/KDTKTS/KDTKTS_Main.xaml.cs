/*
 * Edits a KDTKTS document in a WPF user control. Setting DataSource runs a static change callback.
 * The callback unhooks handlers from the previous document, fills three country combo boxes from a
 * date-dependent dictionary, and binds each on-screen field to a property of the document or of
 * its first goody. Nested fields are edited in pop-up layers that the shared LayerManager places
 * next to a canvas. Each such field has an OpenN method that picks a Resolution 2 or default
 * variant, and a keyboard-focus handler that opens it. Link clicks, F2 and double-click reach the
 * same handlers through OpenGraf, while dictionary pickers edit fields in place and move focus. On
 * load, and whenever DateCalculate changes, DoFormatChanges converts the document between format
 * versions, so LayerManager and a document with at least one goody must be supplied first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BaseDict;
using Broker.Converters;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Static;
using Broker.GTD;
using Broker.GTD.R2;
using Broker.GTD.R2.G14Components;
using Broker.GTD.R2.G18Components;
using Broker.GTD.R2.G21Components;
using Broker.GTD.R2.G2Components;
using Broker.GTD.R2.G54Components;
using Broker.GTD.R2.G8Components;
using Broker.GTD.R2.G9Components;
using Broker.R2;
using CommonControl;
using RepoLibrary;

namespace Broker.KDTKTS
{
    /// <summary>
    /// Interaction logic for KDTKTS_Main.xaml
    /// </summary>
    public partial class KDTKTS_Main : UserControl
    {
        #region переменные

        /// <summary>
        /// Backing field for LayerManager. Every pop-up editor is added through it, and its DoBack,
        /// ActiveLayer and Owner drive the focus handlers and dialog ownership, so it must be set
        /// before any field handler runs.
        /// </summary>
        protected LayerManager fLayerManager;
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// every assignment of a new non-null document rebinds the whole form.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Remembers Goodys[0] of the current document, so that the next DataSourceChanged call and
        /// ReLink can detach the PriceInformation and PrefInfo handlers from the same object they
        /// were attached to.
        /// </summary>
        private KDTKTSGoody fFirstGoody;

        #endregion

        #region конструктор

        public KDTKTS_Main()
        {
            InitializeComponent();
            // Makes DateTime.MinValue the date editor's NullValue, so that value is treated as the
            // editor's empty value.
            gA2.NullValue = DateTime.MinValue;
        }

        #endregion

        #region публичные свойства

        /// <summary>
        /// Supplied by the host. DataSourceChanged copies it into eGoods1, so it has to be assigned
        /// before DataSource or the goods editor receives whatever value is here at that moment.
        /// </summary>
        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set { fLayerManager = value; }
        }

        #endregion


        #region обработка изменения источника данных

        static KDTKTS_Main()
        {
            // The metadata carries only the change callback and no default value, so DataSource
            // starts as null and DataSourceChanged first runs on the first real assignment.
            PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.KDTKTS.KDTKTS), typeof(KDTKTS_Main), metadata);
        }

        /// <summary>
        /// Runs on every change of DataSourceProperty. It detaches from the old document and old
        /// first goody, binds all fields to the new document, and subscribes to it again at the
        /// very end.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing DataSource exits before any handler is detached, which is why ReLink
            // removes its handlers itself before setting the value to null.
            if (e.NewValue == null)
            {
                return;
            }

            KDTKTS_Main page = (KDTKTS_Main)sender;
            // The warning element is visible only while the ShowKDTCahngeCodes setting is off.
            page.TextEdit_spr_warning.Visibility = AppData.Properties.KDTProperty.ShowKDTCahngeCodes ? Visibility.Collapsed : Visibility.Visible;
            var oldValue = (BrokerDataClasses.KDTKTS.KDTKTS)e.OldValue;
            // Detaching here keeps one document from driving data_PropertyChanged on a page that
            // has already moved on to another document.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= page.data_PropertyChanged;
            }

            // fFirstGoody still points at the previous document's first goody here, because it is
            // reassigned only further down.
            if (page.fFirstGoody != null)
            {
                page.fFirstGoody.PriceInformation.HasDataChanged -= page.PriceInformation_HasDataChanged;
                page.fFirstGoody.PrefInfo.ListChanged -= page.PrefInfo_ListChanged;
            }  
            
            var data = (BrokerDataClasses.KDTKTS.KDTKTS)e.NewValue;
            // The document date selects which version of the dictionary is read, both here and in
            // every picker further down.
            DateTime dt = GTDService.GetDocumentDate(data);
            // Dictionary 1 is cast to sprCountryRec and sorted by Name. The resulting single list
            // instance feeds all three combo boxes, so they always show the same entries in the
            // same order.
            var list = AppData.Dictionarys.GetDictionary(1, dt).List.Cast<sprCountryRec>().OrderBy(s => s.Name).ToList();
            page.g17.ItemsSource = list;
            page.g16.ItemsSource = list;
            page.g15.ItemsSource = list;
            // Goodys must contain at least one item, because index 0 is read here, in the price
            // binding, for eGoods1, for GridG47 and in the DataSource setter.
            page.fFirstGoody = data.Goodys[0] as KDTKTSGoody;
            Binding binding;

            // This single GTD print template is handed to every HLTextBox below, together with
            // that box's component name.
            PrintTemplate templ = AppData.Report.GetTemplate((int)AppData.ReportType.GTD);

            // Таможенная стоимость 
            binding = new Binding("PriceInformation");
            binding.Source = data.Goodys[0];
            binding.Mode = BindingMode.OneWay;
            // Price information for the first goody is selected by that goody's g34 Code and its
            // g33 value before the change handler is attached, so the selection itself is not
            // reported through HasDataChanged.
            data.Goodys[0].PriceInformation.Select(data.Goodys[0].g34.Code, data.Goodys[0].g33);
            data.Goodys[0].PriceInformation.HasDataChanged += page.PriceInformation_HasDataChanged;
            page.PriceInformation_HasDataChanged(null, null);

            binding = new Binding("KDTKTSNumber");
            binding.Source = data;
            binding.Mode = BindingMode.TwoWay;
            // The document number is edited in a NumericEdit, with two-way binding straight to the
            // document.
            page.gKDTNumber.SetBinding(NumericEdit.EditValueProperty, binding);

            // Заявленный (ConsigneeByContract)
            binding = new Binding("TO");
            // The three gA editors bind to TO, Date and Num of the same gA object; gA2 is the
            // editor whose NullValue was set in the constructor.
            binding.Source = data.gA;
            binding.Mode = BindingMode.TwoWay;
            page.gA1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            binding = new Binding("Date");
            binding.Source = data.gA;
            binding.Mode = BindingMode.TwoWay;
            page.gA2.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, binding);

            binding = new Binding("Num");
            binding.Source = data.gA;
            binding.Mode = BindingMode.TwoWay;
            page.gA3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Код причины корректировки декларации
            binding = new Binding("ChangeCode");
            binding.Source = data;
            binding.Mode = BindingMode.OneWay;
            // One-way only. ChangeCode is changed through ChangeCode_click, which writes the
            // dialog result back to the document.
            page.g45a.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            //ГТД выпущена после выпуска товаров
            binding = new Binding("VTO_sign");
            binding.Source = data;
            binding.Mode = BindingMode.TwoWay;
            page.CHB_VTO.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, binding);
            
            // Грузополучатель
            binding = new Binding("StringValue");
            binding.Source = data.gB;
            binding.Mode = BindingMode.TwoWay;
            page.gB.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            // A second binding on the same gB object turns its GBError flag into the visibility of
            // imgErrorGB through BoolToVisibility.
            binding = new Binding("GBError");
            binding.Source = data.gB;
            binding.Mode = BindingMode.OneWay;
            binding.Converter = new BoolToVisibility();
            page.imgErrorGB.SetBinding(Image.VisibilityProperty, binding);
            // Направление перемещения товаров
            binding = new Binding("DirectionName");
            // DirectionName is displayed one-way, while RegimeCode and Feature of the same Regime
            // object are bound two-way just below.
            binding.Source = data.Regime;
            binding.Mode = BindingMode.OneWay;
            page.g1_1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            
            binding = new Binding("RegimeCode");
            binding.Source = data.Regime;
            binding.Mode = BindingMode.TwoWay;
            page.g1_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            
            binding = new Binding("Feature");
            binding.Source = data.Regime;
            binding.Mode = BindingMode.TwoWay;
            page.g1_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            
            // Отправитель (данные)
            binding = new Binding("StringValue");
            binding.Source = data.g2;
            binding.Mode = BindingMode.TwoWay;
            // Each HLTextBox receives the shared template, its component name and
            // PrintGTD.AddedText before its Text is bound. The same four steps repeat for g8_1,
            // g9_1, g14_1, g18_1, g21_1, g29, g30 and g54, but not for g48.
            page.g2_1.PrintTemplate = templ;
            page.g2_1.ComponentName = "g2";
            page.g2_1.AddedText = PrintGTD.AddedText;
            page.g2_1.SetBinding(HLTextBox.TextProperty, binding);

            // The three G*from14 check boxes are bound and shown only when
            // IsTransitionPeriodDateDT_5_12_0 is true. Otherwise they are collapsed and receive no
            // binding.
            if(AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT_5_12_0)
            {
                page.checkG14.Visibility = Visibility.Visible;
                page.checkG14.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, new Binding("G2from14") { Source = data, Mode = BindingMode.TwoWay });

                page.checkG14_2.Visibility = Visibility.Visible;
                page.checkG14_2.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, new Binding("G8from14") { Source = data, Mode = BindingMode.TwoWay });

                page.checkG14_3.Visibility = Visibility.Visible;
                page.checkG14_3.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, new Binding("G9from14") { Source = data, Mode = BindingMode.TwoWay });
            }
            else
            {
                page.checkG14.Visibility = Visibility.Collapsed;
                page.checkG14_2.Visibility = Visibility.Collapsed;
                page.checkG14_3.Visibility = Visibility.Collapsed;
            }
            
            // Отправитель (ОКПО)
            binding = new Binding("BINCommon");
            // BINCommon is displayed one-way, while the ITN value next to it is edited two-way
            // through the nested g2.ITN object. The same pair appears for g8, g9 and g14.
            binding.Source = data.g2;
            binding.Mode = BindingMode.OneWay;
            page.g2_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            // Отправитель (ИНН)
            binding = new Binding("StringValue");
            binding.Source = data.g2.ITN;
            binding.Mode = BindingMode.TwoWay;
            page.g2_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            
            // Графа 3
            page.g3_1.Text = "1";
            binding = new Binding("DocumentCount");
            binding.Source = data;
            binding.Mode = BindingMode.OneWay;
            page.g3_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Графа 4
            binding = new Binding("g4");
            binding.Source = data;
            binding.Mode = BindingMode.TwoWay;
            page.g4.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            // g4 and g4_1 are both bound two-way; g4_1 can also be recalculated through
            // linkG4_Click and UpdateG4_1.
            binding = new Binding("g4_1");
            binding.Source = data;
            binding.Mode = BindingMode.TwoWay;
            page.g4_1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Графа 5
            binding = new Binding("GoodyCount");
            binding.Source = data;
            binding.Mode = BindingMode.OneWay;
            page.g5.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Графа 6
            binding = new Binding("g6");
            binding.Source = data;
            binding.Mode = BindingMode.TwoWay;
            page.g6.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Графа 7
            binding = new Binding("g7");
            // No Mode is set, so this binding uses the default binding mode of EditValueProperty.
            binding.Source = data;
            page.g7.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Получатель (данные)
            binding = new Binding("StringValue");
            binding.Source = data.g8;
            binding.Mode = BindingMode.TwoWay;
            page.g8_1.PrintTemplate = templ;
            page.g8_1.ComponentName = "g8";
            page.g8_1.AddedText = PrintGTD.AddedText;
            page.g8_1.SetBinding(HLTextBox.TextProperty, binding);
            
            // Получатель (ОКПО)
            binding = new Binding("BINCommon");
            binding.Source = data.g8;
            binding.Mode = BindingMode.OneWay;
            page.g8_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            // Получатель (ИНН)
            binding = new Binding("StringValue");
            binding.Source = data.g8.ITN;
            binding.Mode = BindingMode.TwoWay;
            page.g8_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Лицо, ответственное 
            binding = new Binding("StringValue");
            binding.Source = data.g9;
            binding.Mode = BindingMode.TwoWay;
            page.g9_1.PrintTemplate = templ;
            page.g9_1.ComponentName = "g9";
            page.g9_1.AddedText = PrintGTD.AddedText;
            page.g9_1.SetBinding(HLTextBox.TextProperty, binding);

            binding = new Binding("BINCommon");
            binding.Source = data.g9;
            binding.Mode = BindingMode.OneWay;
            page.g9_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            binding = new Binding("StringValue");
            binding.Source = data.g9.ITN;
            binding.Mode = BindingMode.TwoWay;
            page.g9_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Страна экспорта
            binding = new Binding("Code");
            binding.Source = data.g10;
            binding.Mode = BindingMode.TwoWay;
            page.g10.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Страна происхождения
            binding = new Binding("Code");
            binding.Source = data.g11;
            binding.Mode = BindingMode.TwoWay;
            page.g11.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Вал. гранца и Общая таблица расходов
            binding = new Binding("g12");
            binding.Source = data;
            binding.Mode = BindingMode.TwoWay;
            page.g12.SetBinding(NumericEdit.EditValueProperty, binding);

            // The previous g12 value is shown one-way next to the editable g12.
            page.g12_prev.SetBinding(NumericEdit.EditValueProperty, new Binding("G12Prev") { Source = data, Mode = BindingMode.OneWay });

            // Место осуществления . (данные)
            binding = new Binding("StringValue");
            // g14_1 follows the same HLTextBox setup as g2_1; its pop-up editor is opened by
            // canvas14_GotKeyboardFocus.
            binding.Source = data.g14;
            binding.Mode = BindingMode.TwoWay;
            page.g14_1.PrintTemplate = templ;
            page.g14_1.ComponentName = "g14";
            page.g14_1.AddedText = PrintGTD.AddedText;
            page.g14_1.SetBinding(HLTextBox.TextProperty, binding);
            // Место осуществления деятельности
            binding = new Binding("BINCommon");
            binding.Source = data.g14;
            binding.Mode = BindingMode.OneWay;
            page.g14_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            binding = new Binding("StringValue");
            binding.Source = data.g14.ITN;
            binding.Mode = BindingMode.TwoWay;
            page.g14_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Валюта и сумма по договору
            binding = new Binding("Code");
            binding.Source = data.g15;
            binding.Mode = BindingMode.TwoWay;
            page.g15a.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            binding = new Binding("Name");
            binding.Source = data.g15;
            binding.Mode = BindingMode.TwoWay;
            // Only g15 pushes its Name to the source on LostFocus. g16 and g17 keep the default
            // trigger of ComboBox.Text.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            page.g15.SetBinding(ComboBox.TextProperty, binding);

            // Одновременное указание валют договора и фактического платежа (данные)
            binding = new Binding("Name");
            // g16 has only a Name binding, while g15 and g17 also have a code editor (g15a, g17a)
            // bound to Code of the same object.
            binding.Source = data.g16;
            binding.Mode = BindingMode.TwoWay;
            page.g16.SetBinding(ComboBox.TextProperty, binding);

            // Одновременное указание валют договора и фактического платежа (валюта оплаты)
            binding = new Binding("Code");
            binding.Source = data.g17;
            binding.Mode = BindingMode.TwoWay;
            page.g17a.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            binding = new Binding("Name");
            binding.Source = data.g17;
            binding.Mode = BindingMode.TwoWay;
            page.g17.SetBinding(ComboBox.TextProperty, binding);

            // Транспортные средства
            binding = new Binding("StringValue");
            binding.Source = data.g18;
            binding.Mode = BindingMode.TwoWay;
            page.g18_1.PrintTemplate = templ;
            page.g18_1.ComponentName = "g18";
            page.g18_1.AddedText = PrintGTD.AddedText;
            page.g18_1.SetBinding(HLTextBox.TextProperty, binding);

            // CountryCode of g18 is display-only here; it changes through the g18 pop-up editor.
            binding = new Binding("CountryCode");
            binding.Source = data.g18;
            binding.Mode = BindingMode.OneWay;
            page.g18_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
           
            // g19 is bound two-way; g19_PreviewTextInput limits typed input to the characters 0
            // and 1.
            binding = new Binding("g19");
            binding.Source = data;
            binding.Mode = BindingMode.TwoWay;
            page.g19.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Место погрузки (код)
            binding = new Binding("Code");
            // Three editors share data.g20: g20_2 for Code, g20_3 for Name and g20_4 for PlacePer.
            // The place dictionary picker writes into the same object.
            binding.Source = data.g20;
            binding.Mode = BindingMode.TwoWay;
            page.g20_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Место назначения
            binding = new Binding("Name");
            binding.Source = data.g20;
            binding.Mode = BindingMode.TwoWay;
            page.g20_3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            // Месторасположения товаров на момент пересечения таможенной границы
            binding = new Binding("PlacePer");
            binding.Source = data.g20;
            binding.Mode = BindingMode.TwoWay;
            page.g20_4.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Страна назначения/отправления (данные)
            binding = new Binding("StringValue");
            binding.Source = data.g21;
            binding.Mode = BindingMode.TwoWay;
            page.g21_1.PrintTemplate = templ;
            page.g21_1.ComponentName = "g21";
            page.g21_1.AddedText = PrintGTD.AddedText;
            page.g21_1.SetBinding(HLTextBox.TextProperty, binding);
            // Страна назначения/отправления (код)
            binding = new Binding("CountryCode");
            binding.Source = data.g21;
            binding.Mode = BindingMode.OneWay;
            page.g21_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Общие сведения
            binding = new Binding("Count");
            // Count and the currency Code of g22 are separate bindings. The currency comes from
            // the nested g22.Currency object that linkG22_Click passes to the currency dictionary.
            binding.Source = data.g22;
            binding.Mode = BindingMode.TwoWay;
            page.g22_2.SetBinding(NumericEdit.EditValueProperty, binding);
           
            // Общие сведения (валюта)
            binding = new Binding("Code");
            binding.Source = data.g22.Currency;
            binding.Mode = BindingMode.TwoWay;
            page.g22_1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            
            // Таможенная стоимость
            binding = new Binding("g23");
            binding.Source = data;
            binding.Mode = BindingMode.TwoWay;
            page.g23.SetBinding(NumericEdit.EditValueProperty, binding);

            // Курсы валют (номер)
            binding = new Binding("Code");
            // g24_1 and g24_2 bind Code and Name of the same g24 object that both customs-cost
            // dictionaries edit.
            binding.Source = data.g24;
            binding.Mode = BindingMode.TwoWay;
            page.g24_1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            // Курсы валют (кусри)
            binding = new Binding("Name");
            binding.Source = data.g24;
            binding.Mode = BindingMode.TwoWay;
            page.g24_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Признак перемещения через таможенную границу (на момент перемещения)
            binding = new Binding("TransportModeCode");
            // g25 is bound to TransportModeCode of data.g21, and g26 below to that of data.g18.
            // The transport-type pickers linkG25_Click and linkG26_Click edit these same two
            // objects.
            binding.Source = data.g21;
            binding.Mode = BindingMode.TwoWay;
            page.g25.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            // PrintG25 and PrintG26 are separate document flags bound to their own check boxes
            // next to g25 and g26.
            binding = new Binding("PrintG25");
            binding.Source = data;
            binding.Mode = BindingMode.TwoWay;
            page.cePrintG25.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, binding);

            // Признак перемещения через таможенную границу.

            binding = new Binding("TransportModeCode");
            binding.Source = data.g18;
            binding.Mode = BindingMode.TwoWay;
            page.g26.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            binding = new Binding("PrintG26");
            binding.Source = data;
            binding.Mode = BindingMode.TwoWay;
            page.cePrintG26.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, binding);

            // Общее количество мест
            binding = new Binding("StringValue");
            // g27 is a plain text editor over g27.StringValue, without the pop-up or
            // print-template setup.
            binding.Source = data.g27;
            binding.Mode = BindingMode.TwoWay;
            page.g27.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

            // Дополнительные сведения
            binding = new Binding("StringValue");
            binding.Source = data.g29;
            binding.Mode = BindingMode.TwoWay;
            page.g29.PrintTemplate = templ;
            page.g29.ComponentName = "g29";
            page.g29.AddedText = PrintGTD.AddedText;
            page.g29.SetBinding(HLTextBox.TextProperty, binding);

            //Особые отметки
            binding = new Binding("StringValue");
            // g30 is bound to data.g30_2, not data.g30. DoFormatChangeVer4 copies g30 into g30_2
            // and repeats this setup.
            binding.Source = data.g30_2;
            binding.Mode = BindingMode.TwoWay;
            page.g30.PrintTemplate = templ;
            page.g30.ComponentName = "g30";
            page.g30.AddedText = PrintGTD.AddedText;
            page.g30.SetBinding(HLTextBox.TextProperty, binding);

            //Государство ранее являющееся страной назначения
            binding = new Binding("StringValue");
            // The g54 text box shows data.g50_g54; the pop-up editors built by Open54 receive the
            // whole document together with G5X.G54.
            binding.Source = data.g50_g54;
            binding.Mode = BindingMode.TwoWay;
            page.g54.PrintTemplate = templ;
            page.g54.ComponentName = "g54";
            page.g54.AddedText = PrintGTD.AddedText;
            page.g54.SetBinding(HLTextBox.TextProperty, binding);
            //Доверенные лица
            page.gD.ItemsSource = data.CustomsDelegateList;

            // Особые отметка
            binding = new Binding("StringValue");
            binding.Source = data.g48;
            binding.Mode = BindingMode.TwoWay;
            // g48 gets only its Text binding. Its pop-up editor is matched by DataContext in
            // canvas48_GotKeyboardFocus.
            page.g48.SetBinding(HLTextBox.TextProperty, binding);

            // LayerManager goes to eGoods1 before DataSource, so the goods editor already has its
            // layer manager when its own data source is set.
            page.eGoods1.LayerManager = page.LayerManager;
            page.eGoods1.DataSource = data.Goodys[0];

            // Дополнительная информация. Данные графы 47
            binding = new Binding("ResultList");
            // The grid binds ResultList one-way; edits go through the eG47 layer opened by
            // GridG47_GotKeyboardFocus.
            binding.Source = data.Goodys[0].g47;
            binding.Mode = BindingMode.OneWay;
            page.GridG47.SetBinding(DevExpress.Xpf.Grid.GridControl.ItemsSourceProperty, binding);

            // Subscribing last means property changes raised while the bindings above are being
            // created do not reach data_PropertyChanged.
            data.PropertyChanged += page.data_PropertyChanged;
        }

        /// <summary>
        /// обработка изменения свойств документа
        /// </summary>
        void data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only DateCalculate is acted on, because the target format version depends on that
            // date.
            if (e.PropertyName == "DateCalculate")
            {
                DoFormatChanges(DataSource.DateCalculate);
            }
        }

        private void PriceInformation_HasDataChanged(object sender, EventArgs e)
        {
        }

       /// <summary>
       /// обновляет все привязки в контроле
       /// </summary>
        public void ReLink()
        {
            // The three handlers are removed here because setting DataSource to null returns early
            // in DataSourceChanged and detaches nothing. Setting the same object back then rebinds
            // every field from scratch. Both DataSource and fFirstGoody must be non-null when this
            // is called.
            fFirstGoody.PriceInformation.HasDataChanged -= PriceInformation_HasDataChanged;
            DataSource.PropertyChanged -= data_PropertyChanged;
            fFirstGoody.PrefInfo.ListChanged -= PrefInfo_ListChanged;
            var saveDataSourceObject = DataSource;
            // Setting a dependency property to its current value raises no change, so the value
            // passes through null to force DataSourceChanged to run again on the saved object.
            DataSource = null;
            DataSource = saveDataSourceObject;
        }

        private void PrefInfo_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
        }
        #endregion

        public BrokerDataClasses.KDTKTS.KDTKTS DataSource
        {
            // The getter reads the dependency property, so it also sees values set through a
            // binding or SetValue.
            get { return GetValue(DataSourceProperty) as BrokerDataClasses.KDTKTS.KDTKTS; }
            set 
            { 
                // SetValue runs DataSourceChanged synchronously, so fFirstGoody already points at
                // value.Goodys[0] when the next line subscribes.
                SetValue(DataSourceProperty, value);
                //Связка. Нужно для правильной отработки изменения свойств в КДТ
                if (value != null)
                {
                    // This subscription lives in the CLR setter, so it happens only when
                    // DataSource is assigned through this property. A binding or a direct SetValue
                    // goes straight to the dependency property and skips it.
                    value.Goodys[0].PrefInfo.ListChanged += PrefInfo_ListChanged;
                }
            }
        }

        #region событие обработки событий за полями Графы 2

        private void canvas2_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region событие клавиши, выбраны поля Графы 2

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus starts on the regime code editor when the control is loaded.
            g1_2.Focus();
            //Применяется при палучении данных из Декларации.
            if (DataSource != null)
            {
                // When a document is already present at load time, its format version is
                // reconciled with its DateCalculate here, before the user edits anything.
                DoFormatChanges(DataSource.DateCalculate);
            }
        }

        public void SetFocus()
        {
            // SetFocus gives keyboard focus to g3_1, the fixed "1" box.
            Keyboard.Focus(g3_1);
        }

        void Open2()
        {
            // Resolution 2 selects the R2 editor; any other value, including 0, selects the first
            // one. Every OpenN method with a Resolution check follows the same rule.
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
        /// Builds the g2 editor bound two-way to DataSource.g2 by path. It is placed 10 pixels
        /// right of and below canvas2's Canvas.Left and Canvas.Top (canvas at 200,50 gives 210,60)
        /// and anchored to g2_1. The editor's DefaultElement then becomes the focused element of
        /// its focus scope.
        /// </summary>
        private void OpenG2ResolutionOne()
        {
            eG2_ex eG2 = new eG2_ex();
            Binding binding = new Binding("g2");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG2.SetBinding(eG2_ex.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas2) + 10,
                (int)Canvas.GetTop(canvas2) + 10,
                eG2, g2_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG2), eG2.DefaultElement);
        }

        private void OpenG2ResolutionTwo()
        {
            // Same placement and binding as the first variant, but with the eG2_ex_R2 editor type
            // and its own DataSourceProperty.
            eG2_ex_R2 eG2 = new eG2_ex_R2();
            Binding binding = new Binding("g2");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG2.SetBinding(eG2_ex_R2.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas2) + 10,
                (int)Canvas.GetTop(canvas2) + 10,
                eG2, g2_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG2), eG2.DefaultElement);
        }

        /// <summary>
        /// Nothing opens while the layer manager reports DoBack. Focus on link2 opens the editor,
        /// and focus on g2_1 opens it unless the active layer is already one of the two g2 editors,
        /// which keeps a second copy from stacking up. Callers passing null arguments get the same
        /// outcome, decided only by Keyboard.FocusedElement.
        /// </summary>
        private void canvas2_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link2)
                {
                    Open2();
                }
                else if (Keyboard.FocusedElement is FrameworkElement)
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g2_1)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG2_ex) && fLayerManager.ActiveLayer.GetType() != typeof(eG2_ex_R2))
                        {
                            Open2();
                        }
                    }
                }
            }
        }
        #endregion

        void Open8()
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
            eG8_ex eG8 = new eG8_ex();
            Binding binding = new Binding("g8");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG8.SetBinding(eG8_ex.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas8) + 10,
                (int)Canvas.GetTop(canvas8) + 10,
                eG8, g8_1);

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG8), eG8.DefaultElement);
        }

        private void OpenG8ResolutionTwo()
        {
            eG8_ex_R2 eG8 = new eG8_ex_R2();
            Binding binding = new Binding("g8");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG8.SetBinding(eG8_ex_R2.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas8) + 10,
                (int)Canvas.GetTop(canvas8) + 10,
                eG8, g8_1);

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG8), eG8.DefaultElement);
        }

        /// <summary>
        /// Same decision as canvas2_GotKeyboardFocus, against link8, g8_1 and the two g8 editor
        /// types. Here the focused element is cast to FrameworkElement without a type test.
        /// </summary>
        private void canvas8_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link8)
                {
                    Open8();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g8_1)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG8_ex) && fLayerManager.ActiveLayer.GetType() != typeof(eG8_ex_R2))
                        {
                            Open8();
                        }
                    }
                }
            }
        }

        private void link8_Click(object sender, RoutedEventArgs e)
        {
            // Link clicks reuse the focus handler with null arguments, so the editor opens only if
            // focus is on link8 or g8_1 at that moment.
            canvas8_GotKeyboardFocus(null, null);
        }


        void Open14()
        {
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
            eG14_ex eG14 = new eG14_ex();
            Binding binding = new Binding("g14");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG14.SetBinding(eG14_ex.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas14) + 10,
                (int)Canvas.GetTop(canvas14) + 10,
                eG14, g14_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG14), eG14.DefaultElement);
        }

        private void OpenG14ResolutionTwo()
        {
            eG14_ex_R2 eG14 = new eG14_ex_R2();
            Binding binding = new Binding("g14");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG14.SetBinding(eG14_ex_R2.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas14) + 10,
                (int)Canvas.GetTop(canvas14) + 10,
                eG14, g14_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG14), eG14.DefaultElement);
        }

        /// <summary>
        /// Same decision pattern as the g8 handler, against link14, g14_1 and the eG14_ex and
        /// eG14_ex_R2 types.
        /// </summary>
        private void canvas14_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link14)
                {
                    Open14();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g14_1)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG14_ex) && fLayerManager.ActiveLayer.GetType() != typeof(eG14_ex_R2))
                        {
                            Open14();
                        }
                    }
                }
            }
        }

        private void link14_Click(object sender, RoutedEventArgs e)
        {
            canvas14_GotKeyboardFocus(null, null);
        }

        void Open9()
        {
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
            eG9_ex eG9 = new eG9_ex();
            Binding binding = new Binding("g9");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG9.SetBinding(eG9_ex.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas9) + 10,
                (int)Canvas.GetTop(canvas9) + 10,
                eG9, g9_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG9), eG9.DefaultElement);
        }

        private void OpenG9ResolutionTwo()
        {
            eG9_ex_R2 eG9 = new eG9_ex_R2();
            Binding binding = new Binding("g9");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG9.SetBinding(eG9_ex_R2.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas9) + 10,
                (int)Canvas.GetTop(canvas9) + 10,
                eG9, g9_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG9), eG9.DefaultElement);
        }

        /// <summary>
        /// Same decision pattern as the g8 handler, against link9, g9_1 and the two g9 editor
        /// types.
        /// </summary>
        private void canvas9_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link9)
                {
                    Open9();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g9_1)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG9_ex) && fLayerManager.ActiveLayer.GetType() != typeof(eG9_ex_R2))
                        {
                            Open9();
                        }
                    }
                }
            }
        }

        private void link9_Click(object sender, RoutedEventArgs e)
        {
            canvas9_GotKeyboardFocus(null, null);
        }

        void Open18()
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
            // The default g18 editor is bound two-way by path to DataSource.g18, and focus goes to
            // its eTransportModeCode field instead of a DefaultElement.
            eG18 eG = new eG18();
            Binding binding = new Binding("g18");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG.SetBinding(eG18.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas18) + 10,
                (int)Canvas.GetTop(canvas18) + 10,
                eG, g18_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG), eG.eTransportModeCode);
        }

        private void OpenG18ResolutionTwo()
        {

            // The R2 editor is not bound. It receives a view model constructed from the g18 object
            // held by the document at this moment.
            var vm = new eG18R2ViewModel(DataSource.g18);
            eG18_R2 eG = new eG18_R2(vm);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas18) + 10,
                (int)Canvas.GetTop(canvas18) + 10,
                eG, g18_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG), eG.eTransportModeCode);
        }

        /// <summary>
        /// Opens a g18 editor from link18 or g18_1 unless an eG18 or eG18_R2 layer is already
        /// active. Hyperlink_Click_2 and OpenGraf reach it with null arguments.
        /// </summary>
        private void canvas18_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link18)
                {
                    Open18();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g18_1)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG18) && fLayerManager.ActiveLayer.GetType() != typeof(eG18_R2))
                        {
                            Open18();
                        }
                    }
                }
            }
        }

        void Open21()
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
            eG21 eG = new eG21();
            Binding binding = new Binding("g21");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG.SetBinding(eG21.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas21) + 10,
                (int)Canvas.GetTop(canvas21) + 10,
                eG, g21_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG), eG.eTransportModeCode);
        }

        private void OpenG21ResolutionTwo()
        {
            // As with g18, the R2 variant wraps the current DataSource.g21 in a view model instead
            // of binding to it.
            var viewModel = new eG21R2ViewModel(DataSource.g21);
            eG21_R2 eG = new eG21_R2(viewModel);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas21) + 10,
                (int)Canvas.GetTop(canvas21) + 10,
                eG, g21_1);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG), eG.eTransportModeCode);
        }

        /// <summary>
        /// Same decision pattern for g21, against link21, g21_1, eG21 and eG21_R2.
        /// Hyperlink_Click_3 and OpenGraf reach it too.
        /// </summary>
        private void canvas21_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link21)
                {
                    Open21();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g21_1)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG21) && fLayerManager.ActiveLayer.GetType() != typeof(eG21_R2))
                        {
                            Open21();
                        }
                    }
                }
            }
        }

        private void canvas28_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void canvas28a_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        void Open30()
        {
            eG30_2 eG = new eG30_2();
            Binding binding = new Binding("g30_2");
            binding.Source = DataSource;
            // This binding is one-way, unlike the other pop-up bindings, and it targets g30_2, the
            // object the g30 text box shows. Focus goes to the editor's bAdd element.
            binding.Mode = BindingMode.OneWay;
            eG.SetBinding(eG30_2.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas30) + 10,
                (int)Canvas.GetTop(canvas30) + 10,
                eG, g30);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG), eG.bAdd);
        }

        /// <summary>
        /// Opens the eG30_2 editor from link30, or from g30 when that editor is not already the
        /// active layer.
        /// </summary>
        private void canvas30_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link30)
                {
                    Open30();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g30)
                    {
                        // The guard compares against eG30_2, the form Open30 creates.
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG30_2))
                        {
                            Open30();
                        }
                    }
                }
            }
        }

        private void link7_Click(object sender, RoutedEventArgs e)
        {
            // The g7 value is copied into a fresh sprMovementTypeRec for the picker. Only when
            // Exec returns true is the chosen Code written back and focus moved to g7; otherwise
            // g7 is left as it was.
            sprMovementTypeRec rec = new sprMovementTypeRec();
            rec.Code = DataSource.g7;
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary((int)DictList.sprMovementType, dt).Exec(rec, null))
            {
                DataSource.g7 = rec.Code;
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g7);
            }
        }

        private void linkG10_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            // Unlike the g7 picker, this one hands DataSource.g10 itself to Exec, so the record is
            // edited in place. Focus moves on to g11 only when Exec returns true.
            if (AppData.Dictionarys.GetDictionary((int)DictList.sprContryCode, dt).Exec(DataSource.g10, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g11);
            }
        }

        private void linkG11_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            // Uses the same country dictionary, editing g11 in place and keeping focus on g11
            // after a successful pick.
            if (AppData.Dictionarys.GetDictionary((int)DictList.sprContryCode, dt).Exec(DataSource.g11, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g11);
            }
        }

        private void linkG15_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            // The picker edits g15 in place; after success focus moves to the g15a code editor.
            if (AppData.Dictionarys.GetDictionary((int)DictList.sprContryCode, dt).Exec(DataSource.g15, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g15a);
            }

        }

        private void linkG16_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary((int)DictList.sprContryCode, dt).Exec(DataSource.g16, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g16);
            }
        }

        private void linkG17_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            if (AppData.Dictionarys.GetDictionary((int)DictList.sprContryCode, dt).Exec(DataSource.g17, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g17);
            }
        }

        private void linkG17a_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            // linkG17a opens the same picker on the same g17 object as linkG17 and differs only in
            // focusing g17a afterwards.
            if (AppData.Dictionarys.GetDictionary((int)DictList.sprContryCode, dt).Exec(DataSource.g17, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g17a);
            }
        }

        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            canvas18_GotKeyboardFocus(null, null);
        }

        private void linkG20_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            // The place dictionary edits g20 in place, and focus lands on the g20_3 name editor
            // after a successful pick.
            if (AppData.Dictionarys.GetDictionary((int)DictList.gd_PlaceCode, dt).Exec(DataSource.g20, null))
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g20_3);
            }
        }

        private void linkG22_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            // The currency picker edits the nested g22.Currency; after success focus moves to the
            // count editor g22_2.
            if (AppData.Dictionarys.GetDictionary((int)DictList.sprValuteCode, dt).Exec(DataSource.g22.Currency, null))
            {
                g22_2.Focus();
            }
        }

        private void Hyperlink_Click_3(object sender, RoutedEventArgs e)
        {
            canvas21_GotKeyboardFocus(null, null);
        }

        private void linkG25_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            // The Exec result is not checked, so focus returns to g25 whether or not a value was
            // chosen. The picker edits g21, the object whose TransportModeCode g25 shows.
            AppData.Dictionarys.GetDictionary((int)DictList.sprTransportType, dt).Exec(DataSource.g21, null);
            g25.Focus();
        }

        private void linkG26_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            // Edits data.g18, whose TransportModeCode g26 shows, and refocuses g26 whatever Exec
            // returns.
            AppData.Dictionarys.GetDictionary((int)DictList.sprTransportType, dt).Exec(DataSource.g18, null);
            g26.Focus();
        }

        void Open29()
        {
            // Bound two-way by path to DataSource.g29, anchored to the g29 text box, with initial
            // focus on eCodeTO.
            eG29 eG = new eG29();
            Binding binding = new Binding("g29");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG.SetBinding(eG29.DataSourceProperty, binding);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas29) + 10,
                (int)Canvas.GetTop(canvas29) + 10,
                eG, g29);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG), eG.eCodeTO);
        }

        /// <summary>
        /// Opens eG29 from linkG29, or from g29 when eG29 is not already the active layer.
        /// </summary>
        private void canvas29_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkG29)
                {
                    Open29();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g29)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG29))
                        {
                            Open29();
                        }
                    }
                }
            }
        }

        private void linkG29_Click(object sender, RoutedEventArgs e)
        {
            canvas29_GotKeyboardFocus(null, null);
        }

        private void link30_Click(object sender, RoutedEventArgs e)
        {
            canvas30_GotKeyboardFocus(null, null);
        }

        private void gridControl1_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void canvas47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        void Open48()
        {
            eG48 eG = new eG48();
            Binding binding = new Binding("g48");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            eG.SetBinding(eG48.DataSourceProperty, binding);
            // The horizontal offset is 10 minus 100, so the layer opens 90 pixels left of canvas48
            // (canvas at 300 gives 210) while the vertical offset stays +10.
            fLayerManager.AddLayer(
               (int)Canvas.GetLeft(canvas48) + 10 - 100,
               (int)Canvas.GetTop(canvas48) + 10,
               eG, g48);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eG), eG.ePaymentCode);
        }

        private void canvas48_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link48)
                {
                    Open48();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    // Unlike the other handlers, this compares the focused element's DataContext
                    // with g48 instead of the element itself.
                    if (fe.DataContext == g48)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG48))
                        {
                            Open48();
                        }
                    }
                }
            }
        }

        private void link48_Click(object sender, RoutedEventArgs e)
        {
            canvas48_GotKeyboardFocus(null, null);
        }



        void Open54()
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

        private void OpenG54ResolutionOne()
        {

            // The editor is built from the whole document and the G5X.G54 selector rather than a
            // binding. It is placed 100 pixels left of canvas54, and no initial focus is set.
            eG54 eG = new eG54(DataSource, G5X.G54);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas54) - 100,
                (int)Canvas.GetTop(canvas54) + 10,
                eG, g54);
        }

        private void OpenG54ResolutionTwo()
        {

            eG54_R2 eG = new eG54_R2(DataSource, G5X.G54);
            fLayerManager.AddLayer(
                (int)Canvas.GetLeft(canvas54) - 100,
                (int)Canvas.GetTop(canvas54) + 10,
                eG, g54);
        }

        /// <summary>
        /// Opens a g54 editor from link54, or from g54 when neither eG54 nor eG54_R2 is the active
        /// layer.
        /// </summary>
        private void canvas54_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == link54)
                {
                    Open54();
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g54)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(eG54) && fLayerManager.ActiveLayer.GetType() != typeof(eG54_R2))
                        {
                            Open54();
                        }
                    }
                }
            }
        }

        private void link54_Click(object sender, RoutedEventArgs e)
        {
            canvas54_GotKeyboardFocus(null, null);
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter moves focus from the element that raised the key event to the next one in
                // tab order, and marks the event handled so nothing else processes that Enter.
                var focusedControl = (UIElement)e.OriginalSource;
                focusedControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                // F2 opens the editor that belongs to the control this handler is attached to,
                // through OpenGraf.
                OpenGraf(sender);
            }
        }

        /// <summary>
        /// Maps a field control to the handler that edits it; senders not listed do nothing. The
        /// canvas-based entries still check Keyboard.FocusedElement, so they open a layer only when
        /// focus is on that field's main text box or its link.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == g2_1 || sender == g2_2 || sender == g2_3)
            {
                canvas2_GotKeyboardFocus(null, null);
            }
            else if (sender == g7)
            {
                link7_Click(null, null);
            }
            else if (sender == g8_1 || sender == g8_2 || sender == g8_3)
            {
                canvas8_GotKeyboardFocus(null, null);
            }
            else if (sender == g9_1 || sender == g9_2 || sender == g9_3)
            {
                canvas9_GotKeyboardFocus(null, null);
            }
            else if (sender == g11)
            {
                linkG11_Click(null, null);
            }
            else if (sender == g14_1 || sender == g14_2 || sender == g14_3)
            {
                canvas14_GotKeyboardFocus(null, null);
            }
            else if (sender == g15 || sender == g15a)
            {
                linkG15_Click(null, null);
            }
            else if (sender == g17 || sender == g17a)
            {
                linkG17_Click(null, null);
            }
            else if (sender == g18_1 || sender == g18_2)
            {
                canvas18_GotKeyboardFocus(null, null);
            }
            else if (sender == g20_2)
            {
                linkG20_Click(null, null);
            }
            else if (sender == g21_1 || sender == g21_2)
            {
                canvas21_GotKeyboardFocus(null, null);
            }
            else if (sender == g22_1 || sender == g22_2)
            {
                linkG22_Click(null, null);
            }
            else if (sender == g23)
            {
                // g23 opens the currency list through Hyperlink_Click_4, while g24_1 and g24_2
                // open two different customs-cost dictionaries.
                Hyperlink_Click_4(null, null);
            }
            else if (sender == g24_1)
            {
                Hyperlink_Click(null, null);
            }
            else if (sender == g24_2)
            {
                OpenG24_2(null, null);
            }
            else if (sender == g25)
            {
                linkG25_Click(null, null);
            }
            else if (sender == g26)
            {
                linkG26_Click(null, null);
            }
            else if (sender == g29)
            {
                linkG29_Click(null, null);
            }
            else if (sender == g30)
            {
                canvas30_GotKeyboardFocus(null, null);
            }
        }

        /// <summary>
        /// There is no link or field test here: any keyboard focus inside GridG47 opens eG47 unless
        /// one is already the active layer. The goody's g47 is passed through an "as" cast to
        /// G47KDTKTS, so another type arrives as null.
        /// </summary>
        private void GridG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG47))
                {
                    eG47 eG = new eG47();
                    eG.DataSource = DataSource.Goodys[0].g47 as G47KDTKTS;
                    fLayerManager.AddLayer(
                        (int)Canvas.GetLeft(canvas47) + 10,
                        (int)Canvas.GetTop(canvas47) + 10,
                        eG, GridG47);
                }
            }
        }

        private void g23_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {

        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            canvas2_GotKeyboardFocus(null, null);
        }

        private void g22_2_ToolTipOpening(object sender, ToolTipEventArgs e)
        {

        }
        #region события мыши

        private void g44_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }

        #endregion

        #region обновление Графы 15 и Графы 16

        /// <summary>
        /// событие загрузки отдельно взятого нашего кода страны
        /// </summary>
        /// <param name="sender">аутокомлит для Графы 15</param>
        /// <param name="e">аргументы вызова для всех, кто не знает</param>
        private void g15_Loaded(object sender, RoutedEventArgs e)
        {
            // The editable text box inside the combo box template is looked up by its part name,
            // and its input is upper-cased. The null check covers a template that has no such
            // part.
            TextBox tb = g15.Template.FindName("PART_EditableTextBox", g15) as TextBox;
            if (tb != null)
            {
                tb.CharacterCasing = CharacterCasing.Upper;
            }
        }

        private void g16_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox tb = g16.Template.FindName("PART_EditableTextBox", g16) as TextBox;
            if (tb != null)
            {
                tb.CharacterCasing = CharacterCasing.Upper;
            }
        }

        private void g17_Loaded(object sender, RoutedEventArgs e)
        {
            var tb = g17.Template.FindName("PART_EditableTextBox", g17) as TextBox;
            if (tb != null)
            {
                tb.CharacterCasing = CharacterCasing.Upper;
            }
        }

        #endregion

        private void g7_KeyUp(object sender, KeyEventArgs e)
        {

        }

        #region обработка клавиш для Графы В

        private void OpenB()
        {
            eGB eB = new eGB();
            // The gB value is passed through an "as" cast to GBKDTKTS, so another type reaches the
            // editor as null.
            eB.DataSource = DataSource.gB as GBKDTKTS;
            // The horizontal offset is 10 minus 565, so the layer opens 555 pixels left of canvasB
            // (canvas at 800 gives 245).
            fLayerManager.AddLayer(
               (int)Canvas.GetLeft(canvasB) + 10 - 565,
               (int)Canvas.GetTop(canvasB) + 10,
               eB, gB);

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eB), eB.DefaultElement);
            // The grid's focused row becomes the first ResultList row whose SumDetailValid is
            // false. If every row is valid it falls back to the first row, and an empty list
            // leaves null.
            var row = (DataSource.gB as BrokerDataClasses.KDTKTS.GBKDTKTS)
                .ResultList.FirstOrDefault(a => !a.SumDetailValid);
            eB.view.FocusedRow = row ?? (DataSource.gB as BrokerDataClasses.KDTKTS.GBKDTKTS).ResultList.FirstOrDefault();
        }

        /// <summary>
        /// Opens eGB from linkgB, or from gB when eGB is not already the active layer; linkgB_Click
        /// reaches it with null arguments.
        /// </summary>
        private void canvasB_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkgB)
                {
                    OpenB();
                }
                else if (Keyboard.FocusedElement is FrameworkElement)
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == gB)
                    {
                        if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eGB))
                        {
                            OpenB();
                        }
                    }
                }
            }
        }

        private void linkgB_Click(object sender, RoutedEventArgs e)
        {
            canvasB_GotKeyboardFocus(null, null);
        }
        #endregion

        #region ограничения связанные с прокруткой колёсика мыши в таможенной стоимости


        private void g42_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }


        private void g42_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void g42_Spin(object sender, DevExpress.Xpf.Editors.SpinEventArgs e)
        {
        }

        private void g42_EditorActivated(object sender, RoutedEventArgs e)
        {
        }

        private void g42_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void g42_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }
        private void Hyperlink_Click_4(object sender, RoutedEventArgs e)
        {
            // Opens the document's currency list for its CurrencyDate; nothing happens without a
            // document.
            if (DataSource != null)
                DataSource.CurrencyList.OpenCurrency(DataSource.CurrencyDate);
        }
        #endregion

        private void g19_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each text input must be exactly "0" or "1"; any other text is marked handled and
            // never reaches g19.
            if (e.Text != "0" && e.Text != "1")
            {
                e.Handled = true;
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // This customs-cost dictionary is requested without a document date, and focus returns
            // to g24_1 whatever Exec returns.
            AppData.Dictionarys.GetDictionary((int)DictList.sprCustomsCost).Exec(DataSource.g24, null);
            g24_1.Focus();
        }

        private void OpenG24_2(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            // The dialog dictionary is requested for the document date. It receives both the g24
            // object and the record that GetDictionaryRecord finds for it, so the dialog opens on
            // the current entry.
            BaseDictionary service = AppData.Dictionarys.GetDictionary((int)DictList.sprCustomCostDialog, dt);
            service.Exec(DataSource.g24, service.GetDictionaryRecord(DataSource.g24));
            g24_2.Focus();
        }

        private void DealPropertiesLink_Click(object sender, RoutedEventArgs e)
        {
            OpenG24_2(null, null);
        }

        private void linkG22_2_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Converts the document to format version 5. In every g18 and g21 item whose TransportSign
        /// is false, the identifier moves from TransportIdentifier into ActiveTransportIdentifier;
        /// for example "X" becomes Active "X" with TransportIdentifier "". String values are then
        /// recalculated and the version is set to 5.
        /// </summary>
        private void DoFormatChangeVer5()
        {
            for (int i = 0; i < DataSource.g18.List.Count; i++)
            {
                if (!DataSource.g18.List[i].TransportSign)
                {
                    DataSource.g18.List[i].ActiveTransportIdentifier = DataSource.g18.List[i].TransportIdentifier;
                    DataSource.g18.List[i].TransportIdentifier = "";
                }
            }
            for (int i = 0; i < DataSource.g21.List.Count; i++)
            {
                if (!DataSource.g21.List[i].TransportSign)
                {
                    DataSource.g21.List[i].ActiveTransportIdentifier = DataSource.g21.List[i].TransportIdentifier;
                    DataSource.g21.List[i].TransportIdentifier = "";
                }
            }
            // After the item changes, the display strings of g18, g21, every goody's g31 (its
            // group description first, then g31 itself), g50_g54 and g29 are rebuilt.
            DataSource.g18.ReCalcStringValue();
            DataSource.g21.ReCalcStringValue();
            for (int i = 0; i < DataSource.Goodys.Count; i++)
            {
                DataSource.Goodys[i].g31.GoodsGroupDescription.ReCalcStringValue();
                DataSource.Goodys[i].g31.ReCalcStringValue();
            }
            DataSource.g50_g54.ReCalcStringValue();
            DataSource.g29.ReCalcStringValue();

            // LoadedVersion and SetVerObject both receive 5, so a later DoFormatChanges call sees
            // the document as already converted.
            DataSource.LoadedVersion = 5;
            DataSource.SetVerObject(5);
        }

        /// <summary>
        /// Reverses DoFormatChangeVer5 for every g18 and g21 item. A non-empty
        /// ActiveTransportIdentifier moves back into TransportIdentifier and TransportSign becomes
        /// false, so Active "X" returns to TransportIdentifier "X". An empty one leaves the
        /// identifiers alone and sets TransportSign to true. Display strings are then rebuilt and
        /// the version is set to 4.
        /// </summary>
        private void DoFormatChangeVer5To4()
        {
            for (int i = 0; i < DataSource.g18.List.Count; i++)
            {
                if (!string.IsNullOrEmpty(DataSource.g18.List[i].ActiveTransportIdentifier))
                {
                    DataSource.g18.List[i].TransportIdentifier = DataSource.g18.List[i].ActiveTransportIdentifier;
                    DataSource.g18.List[i].ActiveTransportIdentifier = "";
                    DataSource.g18.List[i].TransportSign = false;
                }
                else
                {
                    DataSource.g18.List[i].TransportSign = true;
                }
            }
            for (int i = 0; i < DataSource.g21.List.Count; i++)
            {
                if (!string.IsNullOrEmpty(DataSource.g21.List[i].ActiveTransportIdentifier))
                {
                    DataSource.g21.List[i].TransportIdentifier = DataSource.g21.List[i].ActiveTransportIdentifier;
                    DataSource.g21.List[i].ActiveTransportIdentifier = "";
                    DataSource.g21.List[i].TransportSign = false;
                }
                else
                {
                    DataSource.g21.List[i].TransportSign = true;
                }
            }
            DataSource.g18.ReCalcStringValue();
            DataSource.g21.ReCalcStringValue();
            for (int i = 0; i < DataSource.Goodys.Count; i++)
            {
                DataSource.Goodys[i].g31.GoodsGroupDescription.ReCalcStringValue();
                DataSource.Goodys[i].g31.ReCalcStringValue();
            }
            DataSource.g50_g54.ReCalcStringValue();
            DataSource.g29.ReCalcStringValue();

            DataSource.LoadedVersion = 4;
            DataSource.SetVerObject(4);
        }

        /// <summary>
        /// Brings an older document up to version 4. It copies g30 into g30_2, clears WasChange at
        /// index 29 of ChangeListArray and copies each goody's GoodsItemDeliveryTerms into
        /// GoodsItemDeliveryTerms2. The g30 text box is then set up again against g30_2, this time
        /// with template 1.
        /// </summary>
        private void DoFormatChangeVer4()
        {
            DataSource.g30_2.Assign(DataSource.g30);
            DataSource.ChangeListArray[29].WasChange = false;
            // The foreach casts every goody to GTDGoody, so each element of Goodys must be of that
            // type.
            foreach (GTDGoody g in DataSource.Goodys)
            {
                g.g31.GoodsItemDeliveryTerms2.Assign(g.g31.GoodsItemDeliveryTerms);
            }
            PrintTemplate templ = AppData.Report.GetTemplate(1);
            Binding binding = new Binding("StringValue");
            binding.Source = DataSource.g30_2;
            binding.Mode = BindingMode.TwoWay;
            g30.PrintTemplate = templ;
            g30.ComponentName = "g30";
            g30.AddedText = PrintGTD.AddedText;
            g30.SetBinding(HLTextBox.TextProperty, binding);

            DataSource.LoadedVersion = 4;
            DataSource.SetVerObject(4);
        }

        /// <summary>
        /// Выполняет приведение в соответствие полей, в зависимости от даты расчета.
        /// "Dirty" Solution
        /// </summary>
        /// <param name="dateCalc"></param>
        public void DoFormatChanges(DateTime dateCalc)
        {
            if (DataSource.LoadedVersion == 5 && !AppData.Properties.TransitionPeriodProperty.IsNewFormatDT(dateCalc))
            {
                DoFormatChangeVer5To4();
                MessageBox.Show("Выполнен переход на версию форматов 5.0.2. Проверьте 18, 21 графы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (DataSource.LoadedVersion == 4 && AppData.Properties.TransitionPeriodProperty.IsNewFormatDT(dateCalc))
            {
                DoFormatChangeVer5();
                MessageBox.Show("Выполнен переход на версию форматов 5.0.3. Проверьте 18, 21 графы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (DataSource.LoadedVersion < 4 && AppData.Properties.TransitionPeriodProperty.IsNewFormatDT(dateCalc))
            {
                // DoFormatChangeVer4 must run first: it sets LoadedVersion to 4, and
                // DoFormatChangeVer5 then moves the identifiers and sets 5.
                DoFormatChangeVer4();
                DoFormatChangeVer5();
                MessageBox.Show("Выполнен переход на версию форматов 5.0.3. Проверьте 18, 21, 30, 31.5 графы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (DataSource.LoadedVersion < 4 && !AppData.Properties.TransitionPeriodProperty.IsNewFormatDT(dateCalc))
            {
                DoFormatChangeVer4();
                MessageBox.Show("Выполнен переход на версию форматов 5.0.2. Проверьте 30, 31.5 графы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
        }

        private void gA2_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {

        }

        private void linkG1_Click(object sender, RoutedEventArgs e)
        {
            // The regime dictionary is requested without a date and edits DataSource.Regime in
            // place; focus moves to g1_3 whatever Exec returns.
            AppData.Dictionarys.GetDictionary((int)DictList.sprRegimeType).Exec(DataSource.Regime, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g1_3);

        }

        private void g6_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only single-character input is filtered: a null, empty or longer text passes through
            // untouched, while one non-digit character is blocked.
            if (e.Text == null || e.Text == "" || e.Text.Length != 1) return;
            if (!Char.IsDigit(e.Text[0])) e.Handled = true;
        }

        private void g6_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Spaces are rejected at the key level, alongside the digit filter in
            // g6_PreviewTextInput.
            if (e.Key == Key.Space) e.Handled = true;
        }

        private void linkG4_Click(object sender, RoutedEventArgs e)
        {
            // g4_1 is recalculated only after the user answers Yes; No leaves it as it is.
            if (MessageBox.Show("Пересчитать графу 4?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DataSource.UpdateG4_1();
            }
        }

        private void CustomsAmntCorrectTableOpen_OnClick(object sender, RoutedEventArgs e)
        {
            // Builds a flat list for the cost table. Each goody gets the number i+1, and goods in
            // ListGoodys whose TotalGoodyID equals a total goody's ID follow it as i+1.j. For
            // example, a total first goody with two linked goods followed by a plain one yields 1,
            // 1.1, 1.2, 2.
            if (DataSource == null) return;
            var list = new System.ComponentModel.BindingList<KDTKTSGoody>();
            for (int i = 0; i < DataSource.Goodys.Count; i++)
            {
                // The numbers are written onto the goods objects themselves, so each opening of
                // the table renumbers them.
                DataSource.Goodys[i].GoodyNumForTable = (i + 1).ToString();
                list.Add(DataSource.Goodys[i] as KDTKTSGoody);
                var j = 0;
                if (DataSource.Goodys[i].IsTotalGoody)
                    foreach (var good in DataSource.ListGoodys.Where(t => t.TotalGoodyID.Equals(DataSource.Goodys[i].ID)))
                    {
                        j++;
                        good.GoodyNumForTable = $"{i + 1}.{j}";
                        list.Add(good as KDTKTSGoody);
                    }
            }

            // The table window receives the document's TableCosts and the numbered list, is owned
            // by the layer manager's owner, opens centred and modal, and stays off the taskbar.
            var wnd = new KDTKTSTableWindow(DataSource.TableCosts)
            {
                Owner = fLayerManager.Owner,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false,
                DataSource = list
            };
            wnd.ShowDialog();
        }

        private void linkG12_Click(object sender, RoutedEventArgs e)
        {
            // Without a document the click does nothing; otherwise the total cost table opens with
            // a fixed title.
            if (DataSource != null)
                OpenTotalTableCostsDialog("Общая таблица расходов (КДТ)");
        }

        private void OpenTotalTableCostsDialog(string title)
        {
            // Resolution 2 opens the R2 window and any other value the first one. Both are modal,
            // owned by LayerManager.Owner, and edit DataSource.TableCosts.
            if (DataSource.Resolution == 2)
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
            var wnd = new TotalTableCostsWindow(false)
            {
                Owner = LayerManager.Owner,
                Title = title,
                DataSource = DataSource.TableCosts
            };

            wnd.ShowDialog();
        }

        private void OpenTotalTableCostsResolutionTwo(string title)
        {
            // The R2 window takes a second constructor argument, passed here as null.
            var wnd = new TotalTableCostsWindow_R2(false, null)
            {
                Owner = LayerManager.Owner,
                Title = title,
                DataSource = DataSource.TableCosts
            };

            wnd.ShowDialog();
        }


        private void KDTKTS_Main_OnUnloaded(object sender, RoutedEventArgs e)
        {

        }
        private void ChangeCode_click(object sender, RoutedEventArgs e)
        {
            var src = DataSource;
            // This handler throws instead of returning quietly when there is no document.
            if (src == null) throw new Exception("Объект не являеться KDTKTS. KDTKTS_Main. ChangeCode_click()");
            // The dialog starts from the current ChangeCode with its copy-to-all check box hidden.
            // After it closes, ChangeCode is overwritten with GetResult whatever ShowDialog
            // returned, and the one-way g45a binding then shows the new value.
            var window = new KDTKTS_TypeOfCorections(src.ChangeCode);
            window.CheckBox_copytoall.Visibility = Visibility.Hidden;
            window.ShowDialog();
            src.ChangeCode = window.GetResult();
        }
    }
}
