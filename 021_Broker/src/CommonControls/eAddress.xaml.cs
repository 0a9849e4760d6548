/*
 * A WPF user control that edits an Address through its DataSource dependency property. Each time
 * DataSource is set, a static callback binds six DevExpress text editors two-way: four to the
 * address's own fields and two to its Country's code and name. Two click handlers open lookup
 * dictionaries for the current DataSource, keyed by the document date. Pressing Enter in an editor
 * moves focus to the next element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;

namespace Broker.CommonControls
{
    /// <summary>
    /// Логика взаимодействия для eAddress.xaml
    /// </summary>
    public partial class eAddress : UserControl
    {
        /// <summary>
        /// Registered in the static constructor, with changes routed to DataSourceChanged.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        public eAddress()
        {
            InitializeComponent();
        }

        static eAddress()
        {
            // No default value is given, so the default is null and the callback runs only when a
            // value is assigned.
            PropertyMetadata pm = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(object), typeof(eAddress), pm);
        }

        private static void DataSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            eAddress self = (eAddress)source;
            // Assigning null returns early, so the editors keep their bindings to the previously
            // assigned address.
            if (e.NewValue == null) return;
            // Any non-null value that is not an Address throws.
            if(e.NewValue is Address address)
            {
                Binding bnd = new Binding("PostalCode");
                bnd.Source = address;
                bnd.Mode = BindingMode.TwoWay;
                self.eIndex.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bnd);

                bnd = new Binding("Code");
                // The Country object is read once here, so replacing address.Country later leaves
                // these two editors bound to the old instance.
                bnd.Source = address.Country;
                bnd.Mode = BindingMode.TwoWay;
                self.eCodeStr.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bnd);

                bnd = new Binding("Name");
                bnd.Source = address.Country;
                bnd.Mode = BindingMode.TwoWay;
                self.eKrName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bnd);

                bnd = new Binding("City");
                bnd.Source = address;
                bnd.Mode = BindingMode.TwoWay;
                self.eNPunkt.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bnd);

                bnd = new Binding("Region");
                bnd.Source = address;
                bnd.Mode = BindingMode.TwoWay;
                self.eObl.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bnd);

                bnd = new Binding("StreetHouse");
                bnd.Source = address;
                bnd.Mode = BindingMode.TwoWay;
                self.eAdress.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bnd);
                // The limit is set only when the address belongs to a GTD: 100 if
                // ExtendStreetHouse is on, otherwise 50. In every other case MaxLength is left
                // unchanged.
                if(address.MainObject is GTD)
                    self.eAdress.MaxLength = AppData.Properties.DTProperty.ExtendStreetHouse ? 100 : 50;

            }
            else
                throw new Exception("eAddress.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }

        public object DataSource
        {
            get { return (object)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens dictionary 1, dated by the DataSource's document date, and passes it
            // DataSource. Focus then goes to eKrName.
            AppData.Dictionarys.GetDictionary(1, BrokerDataClasses.Service.GTDService.GetDocumentDate((Sector.Core.SaveObject)DataSource)).Exec(DataSource, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eKrName);
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // Calls Utils.RefreshBinding on the sender before focus moves on in tab order.
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void KATO_click(object sender, RoutedEventArgs e)
        {
            // Same as the hyperlink handler but uses dictionary 29 and does not change focus.
            AppData.Dictionarys.GetDictionary(29, BrokerDataClasses.Service.GTDService.GetDocumentDate((Sector.Core.SaveObject)DataSource)).Exec(DataSource, null);
        }
    }
}
