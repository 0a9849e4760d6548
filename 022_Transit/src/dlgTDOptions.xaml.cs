/*
 * Edits selected options of a TD through two-way bindings set up when DataSource is assigned. It
 * also keeps CheckEdit_mpp ticked exactly when the TD's MPP_station equals the stored default. The
 * dialog subscribes to the TD's PropertyChanged so that checkbox follows edits. It unsubscribes
 * when the window closes. Ticking the checkbox saves the current MPP text as the new default via
 * PropertiesData.Save.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using BrokerDataClasses;
using BrokerDataClasses.Transit;

namespace Transit
{
    /// <summary>
    /// Логика взаимодействия для dlgTDOptions.xaml
    /// </summary>
    public partial class dlgTDOptions
    {
        private TD td;
        public dlgTDOptions()
        {
            InitializeComponent();

            // Removing a handler that is no longer attached is a no-op, so this lambda and
            // DlgTDOptions_OnClosing can both run safely.
            Closing += (sender, args) =>
            {
                if (td != null)
                {
                    td.PropertyChanged -= TdOnPropertyChanged;
                }
            };
        }

        /// <summary>
        /// Rebinds every editor to the new value, subscribes to its PropertyChanged, and refreshes
        /// the checkbox. Assign it after construction so that the bindings and the subscription
        /// target the TD being edited.
        /// </summary>
        public TD DataSource
        {
            get { return td; }
            set
            {
                td = value;

                Binding binding = new Binding("CreateDateStr");
                binding.Source = value;
                binding.Mode = BindingMode.OneWay;
                eDateCreate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

                // With a null value, eUser keeps whatever text it already had.
                if (value != null)
                    eUser.Text = AppUsers.GetUserName(value.UserID);

                binding = new Binding("Comment");
                binding.Source = value;
                binding.Mode = BindingMode.TwoWay;
                eComment.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

                binding = new Binding("Dispatcher");
                binding.Source = value;
                binding.Mode = BindingMode.TwoWay;
                eDispatcher.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

                binding = new Binding("SubCode");
                binding.Source = value;
                binding.Mode = BindingMode.TwoWay;
                eSubcode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

                tb_StNaz.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("StNaz") {Source = value, Mode = BindingMode.TwoWay});
                tb_StOtpr.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("StOtpr") {Source = value, Mode = BindingMode.TwoWay});
                // This binding has no explicit Mode, so it uses the property's default binding
                // mode.
                TextEdit_MPP.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("MPP_station") {Source = value});
                TextEdit_PD.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("PD") {Source = value, Mode = BindingMode.TwoWay});

                if (td != null)
                    td.PropertyChanged += TdOnPropertyChanged;

                Check_CheckEdit_mpp();
            }
        }

        /// <summary>
        /// Only MPP_station changes matter, because they alone affect the checkbox.
        /// </summary>
        private void TdOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "MPP_station")
            {
                Check_CheckEdit_mpp();
            }
        }

        private void Check_CheckEdit_mpp()
        {
            if (td == null)
            {
                return;
            }
            // Example: if the stored default equals td.MPP_station, the box is ticked; any other
            // value unticks it.
            CheckEdit_mpp.IsChecked = td != null && td.MPP_station == AppData.Properties.TDProperty.MPP_stationDef;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Runs only while the box is checked. The stored default then becomes whatever the MPP
        /// editor shows, and the properties are persisted at once.
        /// </summary>
        private void CheckEdit_OnChecked(object sender, RoutedEventArgs e)
        {
            if (CheckEdit_mpp.IsChecked == true)
            {
                AppData.Properties.TDProperty.MPP_stationDef = TextEdit_MPP.Text;
                PropertiesData.Save();
            }
        }

        private void DlgTDOptions_OnClosing(object sender, CancelEventArgs e)
        {
            if (td != null)
            {
                td.PropertyChanged -= TdOnPropertyChanged;
            }
        }
    }
}
