/*
 * A WPF user control for editing an extended address. Assigning an AddressExtended to its
 * DataSource dependency property makes the change callback bind each editor two-way to one address
 * field, with the country code and name taken through the Country property. Any other non-null
 * value throws, and null leaves the current bindings as they are. Two click handlers open the
 * country or KATO dictionary for the current source. A key-up handler turns Enter into a move to
 * the next focusable element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.Service;

namespace Broker.CommonControls
{
    /// <summary>
    /// Логика взаимодействия для eAddressExtended.xaml
    /// </summary>
    public partial class eAddressExtended : UserControl
    {
        public eAddressExtended() {
            InitializeComponent();
        }

        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// each new value, whether set in code or through a binding, rebuilds the editor bindings.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        static eAddressExtended() {
           
            PropertyMetadata DataSourcePropertyMetadata = new PropertyMetadata(new PropertyChangedCallback(eAddressExtended.DataSourceChanged));
            DataSourceProperty =  DependencyProperty.Register("DataSource", typeof(object), typeof(eAddressExtended),
                             DataSourcePropertyMetadata);
           
        }

        /// <summary>
        /// Calling SetBinding again on the same editor property replaces the earlier binding, so a
        /// new source fully takes over the editors. A null value returns before any rebinding, so
        /// the editors stay bound to the previous address.
        /// </summary>
        private static void DataSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var v = (eAddressExtended)source;
            if (e.NewValue == null) return;
            if (e.NewValue is AddressExtended)
            {
                var o = (AddressExtended)e.NewValue;

                // Code and Name use the Country object held at this moment as their source, not a
                // path from the address. If Country is later replaced with another object, these
                // two editors keep editing the old one.
                var bCode = new Binding("Code");
                bCode.Source = o.Country;
                bCode.Mode = BindingMode.TwoWay; 
                v.eCodeStr.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bCode);
                var bName = new Binding("Name");
                bName.Source = o.Country;
                bName.Mode = BindingMode.TwoWay; 
                v.eKrName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bName);

                // The remaining fields bind directly on the address object. TwoWay mode writes the
                // user's edits back into the AddressExtended.
                var bRegion = new Binding("Region");
                bRegion.Source = o;
                bRegion.Mode = BindingMode.TwoWay; 
                v.eObl.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bRegion);
                var bDistrict = new Binding("District");
                bDistrict.Source = o;
                bDistrict.Mode = BindingMode.TwoWay; 
                v.eDistrict.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bDistrict);
                var bCity = new Binding("City");
                bCity.Source = o;
                bCity.Mode = BindingMode.TwoWay; 
                v.eNPunkt.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bCity);
                var bSettlement = new Binding("Settlement");
                bSettlement.Source = o;
                bSettlement.Mode = BindingMode.TwoWay; 
                v.eSettlement.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bSettlement);
                var bStreet = new Binding("Street");
                bStreet.Source = o;
                bStreet.Mode = BindingMode.TwoWay; 
                v.eStreet.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bStreet);
                var bBuilding = new Binding("BuildingNumber");
                bBuilding.Source = o;
                bBuilding.Mode = BindingMode.TwoWay; 
                v.eBuilding.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bBuilding);
                var bRoom = new Binding("RoomNumber");
                bRoom.Source = o;
                bRoom.Mode = BindingMode.TwoWay; 
                v.eRoom.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bRoom);
                return;
            }
            else throw new Exception(
               "eAddressExtended.DataSource ожидает тип BrokerDataClasses.AddressExtended, но получен \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// CLR wrapper over the dependency property, so setting it here also goes through
        /// DataSourceChanged.
        /// </summary>
        public object DataSource
	    {
            get { return this.GetValue(DataSourceProperty); }
            set { this.SetValue(DataSourceProperty, value); }
	    }


         /// <summary>
         /// The source is cast to Sector.Core.SaveObject to get a document date for the dictionary
         /// lookup. A value that is not a SaveObject throws InvalidCastException here. Afterwards
         /// focus moves to the country name editor.
         /// </summary>
         private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {   //Словарь стран
            if (DataSource == null) return;
            AppData.Dictionarys.GetDictionary(GlobalStructs.ViewType.CountryDictView, GTDService.GetDocumentDate((Sector.Core.SaveObject)DataSource)).Exec(DataSource, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eKrName);
        }


         private void ClassKeyUp(object sender, KeyEventArgs e)
        {

            // Utils.RefreshBinding runs on the sender before focus leaves it, so that step happens
            // while the current editor still holds focus.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
         }


         /// <summary>
         /// Same flow as the country handler but with the KATO dictionary view, and focus is not
         /// moved afterwards.
         /// </summary>
         private void KATO_click(object sender, RoutedEventArgs e)
         {   //Словарь КАТО
             if (DataSource == null) return;
             AppData.Dictionarys.GetDictionary(GlobalStructs.ViewType.KATODictView, GTDService.GetDocumentDate((Sector.Core.SaveObject)DataSource)).Exec(DataSource, null);
         }
    }
}
