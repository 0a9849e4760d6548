/*
 * A WPF user control edits a G18 record: its transport mode, object name, transport means count
 * and method, plus a grid of TransportMeans rows. Assigning DataSource runs DataSourceChanged,
 * which binds the editors two-way, keeps one of two identifier columns, syncs the method combo,
 * makes sure a row exists and subscribes to the record's PropertyChanged. From then on
 * data_PropertyChanged enables the method and name editors only for mode codes "71" and "72", and
 * clears them otherwise. Button and key handlers add or remove rows, open lookup dictionaries on
 * F2 and move focus on Enter.
 */
#region

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using BrokerDataClasses.Transit;
using Core;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using Sector.Core;
using CustomColumnDisplayTextEventArgs = DevExpress.Xpf.Grid.CustomColumnDisplayTextEventArgs;
using TransportMeans = BrokerDataClasses.Transit.TransportMeans;
using G18 = BrokerDataClasses.Transit.G18;

#endregion

namespace Broker.Transit
{
    /// <summary>
    ///     Interaction logic for eG21_2.xaml
    /// </summary>
    public partial class eG21_2
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// assigning a new value rebinds the whole control.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        static eG21_2()
        {
            var metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof (G18), typeof (eG21_2), metadata);
        }

        public eG21_2()
        {
            InitializeComponent();
        }

        public UIElement DefaultElement => eTransportModeCode;

        /// <summary>
        ///     Заполняет данными элементы управления при открытии страницы
        /// </summary>
        public G18 DataSource
        {
            get => (G18) GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataSource is rejected with an exception, so the control cannot be detached
            // by clearing the property.
            if (e.NewValue == null)
                throw new Exception("eG21_2.DataSource не может быть null.");
            var element = (eG21_2) sender;
            if (e.NewValue is G18)
            {
                var data = (G18) e.NewValue;

                var binding = new Binding("TransportModeCode") {Source = data, Mode = BindingMode.TwoWay};
                element.eTransportModeCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

                binding = new Binding("NameObject") {Source = data, Mode = BindingMode.TwoWay};
                element.eNameObject.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

                binding = new Binding("TransportMeansQuantiry") {Source = data, Mode = BindingMode.TwoWay};
                element.eCountTS.SetBinding(CommonControl.NumericEdit.EditValueProperty, binding);

                // Only one of the two identifier columns is kept. New-format documents use the
                // active transport identifier, and the others use the transport sign. The matching
                // standalone editor and its label are shown or collapsed to agree with the column
                // kept.
                if (BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsNewFormatDT(data))
                {
                    element.grid.Columns.Remove(element.clmTransportSign);
                    element.eTransportSign.Visibility = Visibility.Collapsed;
                    element.eActiveTransportIdentifier.Visibility = Visibility.Visible;
                    element.tbActiveTransportIdentifier.Visibility = Visibility.Visible;
                }
                else
                {
                    element.grid.Columns.Remove(element.clmActiveTransportIdentifier);
                    element.eTransportSign.Visibility = Visibility.Visible;
                    element.eActiveTransportIdentifier.Visibility = Visibility.Collapsed;
                    element.tbActiveTransportIdentifier.Visibility = Visibility.Collapsed;
                }

                // MethodTransport holds a 1-based numeric string, while the combo index is
                // 0-based. For example, "2" selects index 1. An empty or non-numeric value leaves
                // nothing selected (-1).
                if (string.IsNullOrEmpty(data.MethodTransport))
                    element.eMethodTransport.SelectedIndex = -1;
                else
                    try
                    {
                        element.eMethodTransport.SelectedIndex = Convert.ToInt32(data.MethodTransport) - 1;
                    }
                    catch (Exception)
                    {
                        element.eMethodTransport.SelectedIndex = -1;
                    }
                // If the list is empty, a blank row is added through AddNew so the grid always has
                // a row to focus. The last row then receives focus.
                element.grid.ItemsSource = data.List;
                if (data.List.Count == 0)
                    data.List.AddNew();
                element.view.FocusedRow = data.List[data.List.Count - 1];
                data.PropertyChanged += element.data_PropertyChanged;
                // The handler is called directly with a null sender so the enable/clear rules
                // apply to the loaded mode code. If that code is neither "71" nor "72", the loaded
                // method and object name are cleared here.
                element.data_PropertyChanged(null, new PropertyChangedEventArgs("TransportModeCode"));
                return;
            }
            throw new Exception("eG21_2.DataSource не поддерживает тип данных \"" +
                                e.NewValue.GetType().FullName + "\"");
        }

        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TransportModeCode")
            {
                // The method and object name editors are enabled only for mode codes "71" and
                // "72". Any other code also blanks both values in the record and clears the
                // combo's text.
                bool b = DataSource.TransportModeCode == "71" || DataSource.TransportModeCode == "72";
                eMethodTransport.IsEnabled = b;
                eNameObject.IsEnabled = b;
                if (!b)
                {
                    DataSource.MethodTransport = "";
                    DataSource.NameObject = "";
                    eMethodTransport.Text = "";
                }
            }
        }

        /// <summary>
        /// The new row is created for the same MainObject as the record and focused in the grid.
        /// Keyboard focus then moves to the identifier editor so typing starts there.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            var newTM = new TransportMeans(DataSource.MainObject);
            DataSource.List.Add(newTM);
            view.FocusedRow = newTM;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eTransportIdentifier);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // The cast gives null when no row is focused or the focused row is not a
            // TransportMeans, and a message box asks the user to pick one. After a confirmed
            // delete, the last remaining row is focused. If the list becomes empty, no row is
            // focused.
            var transportMeans = grid.GetFocusedRow() as TransportMeans;
            if (transportMeans == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                return;
            }
            var result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DataSource.List.Remove(transportMeans);
                if (DataSource.List.Count > 0)
                    view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
            }
        }

        /// <summary>
        /// Tag must hold a LayerManager. The control's own ZIndex is passed so the manager can step
        /// back from this layer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// Dictionary 13 is looked up for the document date and runs against the whole record, but
        /// only when a grid row is focused. Focus returns to the transport mode editor in either
        /// case.
        /// </summary>
        private void linkTS_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                DateTime docDate = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(13, docDate).Exec(DataSource);
            }
            eTransportModeCode.Focus();
        }

        /// <summary>
        /// Unlike the transport lookup, dictionary 1 runs against the focused grid row rather than
        /// the record.
        /// </summary>
        private void linkCountryCode_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                DateTime docDate = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(1, docDate).Exec(view.FocusedRow);
            }
            eTransportMeansNationalityCode.Focus();
        }

        private void grid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
        }

        /// <summary>
        /// F2 opens the lookup that belongs to the sending editor. Enter calls Utils.RefreshBinding
        /// on the sender, then moves keyboard focus to the next element.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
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
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement) Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Pressing Enter on an empty identifier first runs button1_Click to step back a layer. The
        /// binding refresh and focus move still follow.
        /// </summary>
        private void eTransportIdentifier_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                if (string.IsNullOrEmpty(eTransportIdentifier.Text))
                {
                    button1_Click(null, null);
                }
                Utils.RefreshBinding(sender);
                ((UIElement) Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void eTransportMeansNationalityCode_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Fills the unbound NumRow column with a 1-based number taken from the grid's row handle.
        /// For example, a row whose handle is 0 shows 1.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        /// <summary>
        /// Runs only when rows exist. After a confirmed clear, one blank row is added and focused,
        /// matching the at-least-one-row state that DataSourceChanged sets up.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.List.Add(new TransportMeans(DataSource.MainObject));
                    view.FocusedRow = DataSource.List[0];
                }
            }
        }

        /// <summary>
        /// This is the reverse of the mapping in DataSourceChanged. Index 0 stores "1", index 2
        /// stores "3", and no selection stores an empty string.
        /// </summary>
        private void eMethodTransport_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (eMethodTransport.SelectedIndex == -1)
            {
                DataSource.MethodTransport = "";
                return;
            }
            DataSource.MethodTransport = (eMethodTransport.SelectedIndex + 1).ToString();
        }

        /// <summary>
        /// ClearEmpty is called on the record each time the control is unloaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DataSource.ClearEmpty();
        }

        /// <summary>
        /// The path is FileUtils.GetPath() followed by Instructions\TD.docx. A missing file raises
        /// an exception that names the path. Otherwise the file is started through Process.Start.
        /// </summary>
        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            var path = $@"{FileUtils.GetPath()}Instructions\TD.docx";
            if (!System.IO.File.Exists(path))
                throw new Exception($@"Не найден файл ""{path}"".");
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path));
        }

        /// <summary>
        /// Backspace or Delete sets the combo's EditValue to null, which lets the user clear the
        /// method selection from the keyboard.
        /// </summary>
        private void EMethodTransport_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back ||
                e.Key == Key.Delete)
            {
                (sender as DevExpress.Xpf.Editors.ComboBoxEdit).EditValue = null;
            }
        }

        /// <summary>
        /// Dictionary 58 is opened without a document date. Unlike the transport lookup, focus
        /// moves only when a row was focused.
        /// </summary>
        private void linkTransportKindCode_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                Dictionarys.GetDictionary(58).Exec(view.FocusedRow);
                eTransportKindCode.Focus();
            }
        }

        /// <summary>
        /// Dictionary 59 is looked up for the document date and runs against the focused row. Focus
        /// then moves on to the transport count editor.
        /// </summary>
        private void linkTransportMarkCode_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                DateTime docDate = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(59, docDate).Exec(view.FocusedRow);
                eCountTS.Focus();
            }
        }
    }
}
