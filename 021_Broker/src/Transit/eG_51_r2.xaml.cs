/*
 * Binds a WPF user control's editors two-way to a G51 record's signer name, post, phones and
 * power-document fields, and fills the document-code list from a dictionary chosen by the record's
 * document date. After binding, it opens each expander when its fields already hold data.
 * SetDataSource has to run before the control unloads, because the unload handler works on the
 * record it stores. Pressing Enter commits the edited value and moves focus to the next editor.
 */
using BrokerDataClasses.Service;
using BrokerDataClasses.Transit;
using DevExpress.Xpf.Editors;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace Broker.Transit
{
    /// <summary>
    /// Interaction logic for eg51_r2.xaml
    /// </summary>
    public partial class eG_51_r2 : UserControl
    {
        BrokerDataClasses.Transit.G51 _data;
        
        public eG_51_r2()
        {
            InitializeComponent();
        }
        public UIElement DefaultElement { get { return eExecutionDate; } }

        public void SetDataSource(G51 data)
        {
            _data = data;
            eExecutionDate.SetBinding(BaseEdit.EditValueProperty, new Binding("ExecutionDate") { Source = data, Mode = BindingMode.TwoWay });
            eLastName.SetBinding(BaseEdit.EditValueProperty, new Binding("LastName") { Source = data, Mode = BindingMode.TwoWay });
            eFirstName.SetBinding(BaseEdit.EditValueProperty, new Binding("FirstName") { Source = data, Mode = BindingMode.TwoWay });
            eMiddleName.SetBinding(BaseEdit.EditValueProperty, new Binding("MiddleName") { Source = data, Mode = BindingMode.TwoWay });
            ePost.SetBinding(BaseEdit.EditValueProperty, new Binding("Post") { Source = data, Mode = BindingMode.TwoWay });
            // Phones bind to data.Contacts rather than to data, so Contacts must be non-null here
            // and again when the expander state is computed below.
            ePhones.SetBinding(BaseEdit.EditValueProperty, new Binding("ContactPhonesStr") { Source = data.Contacts, Mode = BindingMode.TwoWay });

            // The record's document date selects which dated version of the sprDocumentCode
            // dictionary is loaded, so the offered codes match that date.
            var docDate = GTDService.GetDocumentDate(_data);
            var dict = (BrokerDataClasses.Spr.sprDocumentCode)BrokerDataClasses.AppData.Dictionarys.GetDictionary((int)BrokerDataClasses.RefType.sprDocumentCode, docDate);
            // A blank first entry lets the user clear the code, and only records for the two
            // listed codes are added after it.
            var list = new List<BrokerDataClasses.Spr.sprDocumentCodeRec>() { new BrokerDataClasses.Spr.sprDocumentCodeRec() { Code = "", Name = "" } };
            list.AddRange(dict.GetDocsByCodes(new string[] { "11003", "11004" }));
            ePowerDocCode.ItemsSource = list;
            ePowerDocCode.SetBinding(BaseEdit.EditValueProperty, new Binding("PowerDocCode") { Source = data, Mode = BindingMode.TwoWay });
            ePowerDocNumber.SetBinding(BaseEdit.EditValueProperty, new Binding("PowerDocNumber") { Source = data, Mode = BindingMode.TwoWay });
            ePowerDocDate.SetBinding(BaseEdit.EditValueProperty, new Binding("PowerDocDate") { Source = data, Mode = BindingMode.TwoWay });
            ePowerDocEndDate.SetBinding(BaseEdit.EditValueProperty, new Binding("PowerDocEndDate") { Source = data, Mode = BindingMode.TwoWay });

            // Any one of the five signer fields with non-whitespace text opens the first expander.
            // For example, Post = "x" with every other field empty still opens it.
            expander1.IsExpanded = !string.IsNullOrWhiteSpace(_data.LastName) || !string.IsNullOrWhiteSpace(_data.FirstName) || !string.IsNullOrWhiteSpace(_data.MiddleName) || !string.IsNullOrWhiteSpace(_data.Post) || !string.IsNullOrWhiteSpace(_data.Contacts.ContactPhonesStr);
            // The second expander depends only on PowerDocCode. A filled number or date with an
            // empty code leaves it closed.
            expander2.IsExpanded = !string.IsNullOrWhiteSpace(_data.PowerDocCode);
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // Refreshing the sender's binding pushes the typed text to the record before focus
                // leaves the editor.
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // This works on the record stored by SetDataSource, so it runs after all editing in
            // this control has finished.
            _data.ReCalcStringValue();
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            var path = Core.FileUtils.GetPath() + @"Instructions\TD.docx";
            // A missing file raises an exception with a readable message, instead of leaving the
            // failure to Process.Start.
            if (!System.IO.File.Exists(path)) throw new Exception(string.Format("Не найден файл \"{0}\".", path));
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path));
        }

        /// <summary>
        /// Treating DateTime.MinValue as the editor's null value makes unset dates show as empty.
        /// </summary>
        private void Date_Loaded(object sender, RoutedEventArgs e)
        {
            ((DateEdit)sender).NullValue = DateTime.MinValue;
        }
    }
}
