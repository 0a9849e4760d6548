/*
 * A WPF user control for editing a G53_r2 record. SetDataSource keeps the record and binds
 * DevExpress editors two-way to its properties. It fills two lookup lists from dictionaries
 * fetched for the document's date and passes the nested Address to an address sub-control. The
 * link handlers call Exec on the same dictionaries against that record, then put focus back on the
 * matching editor. Every handler that reads _data depends on SetDataSource having run first.
 */
using BrokerDataClasses.Transit;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace Broker.Transit
{
    public partial class eG53_r2 : UserControl
    {
        /// <summary>
        /// Set only in SetDataSource; unload and link handlers dereference it, so they throw
        /// NullReferenceException if that call never happened.
        /// </summary>
        private G53_r2 _data;

        public eG53_r2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Элемент, получающий фокус по умолчанию
        /// </summary>
        public UIElement DefaultElement
        {
            get { return eCustomsOfficeCode; }
        }

        /// <summary>
        /// Выполняет привязку данных к контрол
        /// </summary>
        /// <param name="data">данные для привязки</param>
        public void SetDataSource(G53_r2 data)
        {
            _data = data;

            eCustomsOfficeCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("CustomsOfficeCode") { Source = data, Mode = BindingMode.TwoWay });
            eCustomsOfficeName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("CustomsOfficeName") { Source = data, Mode = BindingMode.TwoWay });
            eCustomsOfficeCountryCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("CustomsOfficeCountryCode") { Source = data, Mode = BindingMode.TwoWay });
            eRailwayStationCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("RailwayStationCode") { Source = data, Mode = BindingMode.TwoWay });
            eCustomsControlZoneId.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("CustomsControlZoneId") { Source = data, Mode = BindingMode.TwoWay });


            // The date read from the record is passed to every GetDictionary call here and in the
            // link handlers, so lists are fetched for the same date.
            DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(_data);
            BrokerDataClasses.Spr.sprDocumentCode sp_doc = ((BrokerDataClasses.Spr.sprDocumentCode)BrokerDataClasses.AppData.Dictionarys.GetDictionary(33, DocDate));

            // A leading item with empty Code and Name is selectable and binds "" to DocKindCode,
            // letting the user clear the field; the sorted dictionary items follow it.
            List<BrokerDataClasses.Spr.sprDocumentCodeRec> docLst = new List<BrokerDataClasses.Spr.sprDocumentCodeRec>() { new BrokerDataClasses.Spr.sprDocumentCodeRec() { Code = "", Name = "" } };
            // Items are ordered by Code as strings, so codes "10", "02", "01" show after the blank
            // item as "01", "02", "10".
            docLst.AddRange(((sp_doc.List as IEnumerable<BrokerDataClasses.Spr.sprDocumentCodeRec>).OrderBy(x => x.Code)));
            eDocKindCode.ItemsSource = docLst;
            eDocKindCode.SetBinding(DevExpress.Xpf.Editors.LookUpEditBase.EditValueProperty, new Binding("DocKindCode") { Source = data, Mode = BindingMode.TwoWay });

            eRegistrationNumberId.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("RegistrationNumberId") { Source = data, Mode = BindingMode.TwoWay });

            BaseDict.BaseDictionary sp_cou = BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, DocDate);
            // No blank item is added here, unlike the document kind list, so the country editor
            // offers only dictionary entries.
            var countryLst = (from x in sp_cou.List as IEnumerable<BrokerDataClasses.Spr.sprCountryRec>
                              orderby x.Code
                              select x).ToList();
            // Null Latin codes become empty strings before the list is given to the editor;
            // non-null values are left as they are.
            countryLst.ForEach(x => x.CodeLat2 = x.CodeLat2 == null ? "" : x.CodeLat2);

            eDocUnifiedCountryCode.ItemsSource = countryLst;
            eDocUnifiedCountryCode.SetBinding(DevExpress.Xpf.Editors.LookUpEditBase.EditValueProperty, new Binding("DocUnifiedCountryCode") { Source = data, Mode = BindingMode.TwoWay });
            eReregistrationCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("ReregistrationCode") { Source = data, Mode = BindingMode.TwoWay });
            eAEORegistryKindCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("AEORegistryKindCode") { Source = data, Mode = BindingMode.TwoWay });

            // The address control gets the record's Address object itself, so its edits go
            // straight into the record.
            eAddress.DataSource = data.Address;

            // The optional-section expander opens when any optional field is not null, empty or
            // whitespace, or the address is not empty. For example, with only RegistrationNumberId
            // = "123" it opens; with all fields "  " and an empty address it stays closed.
            this.expander1.IsExpanded = (!string.IsNullOrWhiteSpace(data.CustomsControlZoneId) || !string.IsNullOrWhiteSpace(data.DocKindCode) ||
                !string.IsNullOrWhiteSpace(data.RegistrationNumberId) || !string.IsNullOrWhiteSpace(data.DocUnifiedCountryCode) ||
                 !string.IsNullOrWhiteSpace(data.ReregistrationCode) || !string.IsNullOrWhiteSpace(data.AEORegistryKindCode) || !data.Address.IsEmpty());
        }

        /// <summary>
        /// Tag must hold a LayerManager; the control's Z-index tells it which layer to go back
        /// from.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        /// <summary>
        /// При нажатии Enter перемещает фокус со всего контрола  контрола на следующий эелемент в LayerManager 
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter does anything, and only when some element has keyboard focus.
            if ((e.Key == Key.Return) && (Keyboard.FocusedElement != null))
            {
                // Перед тем, как перемещать фокус обновляем привязку к данным
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs ReCalcStringValue on the record each time the control is unloaded, after
            // editing has ended.
            _data.ReCalcStringValue();
        }


        // File
        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // The relative path is appended to GetPath's result with nothing between them, so that
            // result must end in a path separator.
            string file = Core.FileUtils.GetPath() + @"Instructions\TD.docx";
            if (!File.Exists(file))
            {
                // If the file is missing, an exception is thrown and no process is started.
                throw new Exception(string.Format("Не найден файл \"{0}\".", file));
            }
            Process proc = new Process();
            proc.StartInfo = new ProcessStartInfo(file);
            proc.Start();
        }


        // DateEdit null - не устанавливать дату.
        private void Date_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DevExpress.Xpf.Editors.DateEdit).NullValue = DateTime.MinValue;
        }

        private void linkCustomsOfficeCode_Click(object sender, RoutedEventArgs e)
        {

            DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(_data);
            // This dictionary is fetched with two numeric arguments plus the date, unlike the
            // others, and Exec is given the record with a null second argument.
            var dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(14, 570, DocDate);
            dict.Exec(_data, null);
            // Focus is set in this control's focus scope, moving the scope's focused element back
            // to the customs office code editor.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCustomsOfficeCode);
        }

        private void linkDocKindCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(_data);
            var dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(33, DocDate);
            dict.Exec(_data, null);
            // Same steps as the customs office link, using the dictionary that SetDataSource casts
            // to sprDocumentCode.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eDocKindCode);
        }

        private void linkDocUnifiedCountry_Click(object sender, RoutedEventArgs e)
        {
            DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(_data);
            var dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, DocDate);
            dict.Exec(_data, null);
            // Same steps again, using the dictionary whose items SetDataSource reads as country
            // records.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eDocUnifiedCountryCode);
        }

        private void eAddress_Loaded(object sender, RoutedEventArgs e)
        {
            Broker.CommonControls.eAddress cmp = sender as Broker.CommonControls.eAddress;
            // The header is changed only when the sender is an eAddress; any other sender is
            // ignored.
            if (cmp != null)
            {
                cmp.groupBox1.Header = "Адрес площадки УЭО:";
            }
        }
    }
}
