/*
 * Edits a Route object. Flight number, date and time editors are bound two-way to the route in
 * code, and its DestinationList is shown in a DevExpress grid with add, delete and delete-all
 * buttons. Assigning DataSource runs DataSourceChanged, which creates the bindings, points the
 * grid at the list, adds a blank Destination if the list is empty and focuses the last row, so the
 * grid starts with at least one row. A link opens the DestinationCountry dictionary for the
 * focused destination. Return moves focus forward, and DataSource.ClearEmpty is called when the
 * control unloads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using BrokerDataClasses.TDTransport;
using Sector.Core;
using BrokerDataClasses.Service;
using static BrokerDataClasses.AppData;
using System.Windows.Controls.Primitives;

namespace Broker.TransportDecl
{
    /// <summary>
    /// Interaction logic for eRoute.xaml
    /// </summary>
    public partial class eRoute : UserControl
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Static, so all instances share the last sender seen by DataSourceChanged.
        /// </summary>
        private static eRoute fThis;
        static eRoute()
        {
            PropertyMetadata metadata = new PropertyMetadata(
                new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register("DataSource",
                typeof(Route), typeof(eRoute), metadata);
        }
        public eRoute()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Setting this to a different object runs DataSourceChanged; null and types other than
        /// Route throw.
        /// </summary>
        public Route DataSource
        {
            get
            {
                return (Route)GetValue(DataSourceProperty);
            }
            set
            {
                this.SetValue(DataSourceProperty, value);
            }
        }
        private static void DataSourceChanged(DependencyObject sender,
           DependencyPropertyChangedEventArgs e)
        {
            fThis = (eRoute)sender;
            if (e.NewValue == null)
                throw new Exception("eRoute.DataSource не может быть null.");
            if (e.NewValue is Route)
            {
                Route classObj = (Route)e.NewValue;
                #region Инициализация DataBinding
                // Each binding uses the route as its Source, so the editors read and write the
                // assigned object's properties. Assigning a new DataSource replaces all three
                // bindings.
                Binding binding = new Binding("FlightNumber");
                binding.Source = classObj;
                binding.Mode = BindingMode.TwoWay;
                fThis.eFlightNumber.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                binding = new Binding("FlightDate");
                binding.Source = classObj;
                binding.Mode = BindingMode.TwoWay;
                fThis.eFlightDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                binding = new Binding("FlightTime");
                binding.Source = classObj;
                binding.Mode = BindingMode.TwoWay;
                fThis.eFlightTime.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                #endregion

                // The grid shows the route's own list, and the button handlers below edit that
                // same list.
                fThis.gridDestination.ItemsSource = classObj.DestinationList;

                // Unlike the equipment editor, this step depends on no flag: an empty list always
                // gets one blank Destination, so the Count - 1 index below is at least 0.
                if (classObj.DestinationList.Count == 0)
                {
                    Destination destination = new Destination(classObj.MainObject);
                    classObj.DestinationList.Add(destination);
                }
                fThis.viewDestination.FocusedRow =
                    classObj.DestinationList[classObj.DestinationList.Count - 1];
            }
            else
                throw new Exception(
                    "eRoute.DataSource не поддерживает тип объекта \"" +
                    e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Tag must hold a LayerManager; BackLayer receives this control's Z-index, and
        /// LastLayerTypeName is then cleared.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }
        private void linkDestinationCountry_Click(object sender, RoutedEventArgs e)
        {
            // Returns silently when no row is focused. Otherwise the dictionary is chosen for the
            // document's date and receives the row's Country.
            Destination dest = gridDestination.GetFocusedRow() as Destination;
            if (dest == null)
                return;
            DateTime dtOnDate = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(Dictionary.DestinationCountry, dtOnDate).Exec(dest.Country, null);
        }
        #region Кнопки для работы с адресатами
        /// <summary>
        /// The new destination is focused and keyboard focus moves to eDestinationPlace for
        /// immediate input.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            Destination newDestination = new Destination(DataSource.MainObject);
            DataSource.DestinationList.Add(newDestination);
            viewDestination.FocusedRow = newDestination;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eDestinationPlace);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // When no row is focused, a message is shown and nothing is removed.
            Destination row = gridDestination.GetFocusedRow() as Destination;
            if (row == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?",
                 "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DataSource.DestinationList.Remove(row);
                // After a removal, focus moves to the last remaining row.
                if (DataSource.DestinationList.Count > 0)
                    viewDestination.FocusedRow = DataSource.DestinationList[DataSource.DestinationList.Count - 1];
            }
        }
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing on an empty list. After confirmation the list is left with one blank
            // Destination at index 0, matching the state DataSourceChanged sets up.
            if (DataSource.DestinationList.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?",
                     "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    DataSource.DestinationList.Clear();
                    DataSource.DestinationList.Add(new Destination(DataSource.MainObject));
                    viewDestination.FocusedRow = DataSource.DestinationList[0];
                }
            }
        }
        #endregion

        /// <summary>
        /// Return acts like Tab, and marking the event handled keeps the editor from also
        /// processing the key.
        /// </summary>
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs on unload, so DataSource must have been assigned before the control is
            // unloaded.
            DataSource.ClearEmpty();
        }
    }
}
