/*
 * Edits a G18 transport record in a WPF user control, with header fields bound two-way to the
 * record and a grid showing the TransportMeans rows in its List. Setting DataSource is the entry
 * point: its change callback builds the bindings, makes sure a row exists and focuses the last
 * one. The button handlers add, delete or clear rows and move the grid focus to a remaining row.
 * Pressing F2 on a code field opens a dictionary lookup chosen by the document date, and pressing
 * Enter commits the edit and moves focus on. The Tag property must hold a LayerManager for the
 * back action, and unloading the control calls ClearEmpty on the record.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Transit;
using TransportMeans = BrokerDataClasses.Transit.TransportMeans;
using G18 = BrokerDataClasses.Transit.G18;

namespace Broker.Transit
{
    /// <summary>
    /// Логика взаимодействия для eG21.xaml
    /// </summary>
    public partial class eG21
    {
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Registers DataSource with a change callback, so every new G18 value goes through
        /// DataSourceChanged, which builds the bindings.
        /// </summary>
        static eG21()
        {
            var metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G18), typeof(eG21), metadata);
        }

        /// <summary>
        /// Gives the element that should take focus first when this control is shown.
        /// </summary>
        public UIElement DefaultElement
        {
            get { return eTransportModeCode; }
        }

        public eG21()
        {
            InitializeComponent();
        }

        public G18 DataSource
        {
            get { return (G18)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null is rejected outright, so a bound source that resolves to null throws instead of
            // leaving the old bindings in place.
            if (e.NewValue == null)
                throw new Exception("eG21.DataSource не может быть null.");
            var view = (eG21)sender;
            if (e.NewValue is G18)
            {
                var data = (G18)e.NewValue;
                // The bindings are rebuilt on each change with the new record as an explicit
                // Source, so the editors never keep pointing at the previous record.
                view.eTransportModeCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("TransportModeCode") { Source = data, Mode = BindingMode.TwoWay });
                view.eNameObject.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("NameObject") { Source = data, Mode = BindingMode.TwoWay });
                view.eMethodTransport.SetBinding(DevExpress.Xpf.Editors.ComboBoxEdit.EditValueProperty, new Binding("MethodTransport") { Source = data, Mode = BindingMode.TwoWay });
                view.eCountTS.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("TransportMeansQuantiry") { Source = data, Mode = BindingMode.TwoWay });

                view.grid.ItemsSource = data.List;
                // Seeds an empty list with one row, so the row editors always have a focused row
                // to edit; a list that already holds three rows gets focus on the third.
                if (data.List.Count == 0)
                    data.List.AddNew();
                view.view.FocusedRow = data.List[data.List.Count - 1];
            }
            else
                throw new Exception("eG21.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row is built from the record's MainObject, the same way the delete-all
            // handler builds its replacement row.
            var row = new TransportMeans(DataSource.MainObject);
            DataSource.List.Add(row);
            view.FocusedRow = row;

            // Moves keyboard focus to the identifier field so typing can start at once in the new
            // row.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eTransportIdentifier);
        }     

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            var row = grid.GetFocusedRow() as TransportMeans;
            if (row == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            var mres = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (mres == MessageBoxResult.Yes)
            {
                DataSource.List.Remove(row);
                // If the last row is removed, the list can end up empty with no focused row;
                // nothing adds a row back here.
                if (DataSource.List.Count > 0)
                    view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
            }
        }  

        /// <summary>
        /// Casts Tag to LayerManager and steps back from this control's z-index layer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void linkTS_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                // The document date selects which dated version of the dictionary is opened.
                DateTime docDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                // Unlike the country lookup, this lookup receives the whole record, not the
                // focused row.
                Dictionarys.GetDictionary(13, docDate).Exec(DataSource, null);
            }
            eTransportModeCode.Focus();
          
        }

        private void linkCountryCode_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                DateTime docDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                // The country lookup writes into the focused TransportMeans row.
                Dictionarys.GetDictionary(1,docDate).Exec(view.FocusedRow, null);
            }
            eTransportMeansNationalityCode.Focus();
        }       

        private void grid_CustomColumnDisplayText(object sender, DevExpress.Xpf.Grid.CustomColumnDisplayTextEventArgs e)
        {
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // F2 opens the lookup that matches the field the key came from; other fields
                // ignore F2.
                if (sender == eTransportMeansNationalityCode)
                {
                    linkCountryCode_Click(null, null);
                    return;
                }
                if (sender == eTransportModeCode)
                {
                    linkTS_Click(null, null);
                    return;
                }
            }

            if (e.Key == Key.Enter)
            {
                var el = Keyboard.FocusedElement;
                if (el != null)
                {
                    // Refreshes the sender's binding before focus leaves the field, so the value
                    // just typed is applied first.
                    Utils.RefreshBinding(sender);
                    ((UIElement)el).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }

        private void eTransportIdentifier_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var el = Keyboard.FocusedElement;
                if (el != null)
                {
                    // Pressing Enter on an empty identifier also runs the back action, and after
                    // that the binding refresh and the focus move still happen.
                    if (string.IsNullOrEmpty(eTransportIdentifier.Text))
                    {
                        button1_Click(null, null);
                    }
                    Utils.RefreshBinding(sender);
                    ((UIElement)el).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }
        private void eTransportMeansNationalityCode_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var row = grid.GetFocusedRow() as TransportMeans;
            if (DataSource.List.Count > 0)
            {
                var mres = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mres == MessageBoxResult.Yes)
                {
                    // Clearing is followed by one new blank row, so after a confirmed delete-all
                    // the list holds exactly one row, and that row is focused.
                    DataSource.List.Clear();
                    DataSource.List.Add(new TransportMeans(DataSource.MainObject));
                    view.FocusedRow = DataSource.List[0];
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs when the control leaves the tree, after the blank rows that the add and
            // delete-all handlers may have left.
            DataSource.ClearEmpty();
        }

        private void EMethodTransport_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace or Delete clears the combo box to null, and the two-way binding then
            // writes null to MethodTransport.
            if (e.Key == Key.Back || e.Key == Key.Delete)
                (sender as DevExpress.Xpf.Editors.ComboBoxEdit).EditValue = null;
        }
    }
}
