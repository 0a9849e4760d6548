/*
 * Shows a list of `GTDGoody` items in a grid and keeps one checkbox linked to their `Is_g45_clear`
 * flags. Setting `DataSource` binds the grid and sets the checkbox from the data while `fLoading`
 * blocks write-back. Checking or unchecking the box later writes the new value into every non-null
 * item. The OK button sets `DialogResult` to true.
 */
using BrokerDataClasses;
using System.ComponentModel;
using System.Windows;
using DevExpress.Xpf.Grid;
using System.Linq;
using System.Windows.Data;

namespace Broker
{
    /// <summary>
    /// Interaction logic for ex10_g45g12g43_autoclear_window.xaml
    /// </summary>
    public partial class ex10_g45g12g43_autoclear_window : Window
    {
        /// <summary>
        /// True only while `DataSource` is being assigned. It keeps the `Checked` and `Unchecked`
        /// handlers that fire when `UpdateIndication` sets the checkbox from changing the items.
        /// </summary>
        private bool fLoading;
        private BindingList<GTDGoody> fDataSource;
        public ex10_g45g12g43_autoclear_window()
        {
            InitializeComponent();
        }

        private void UpdateIndication()
        {
            // `Any` checks the box as soon as at least one non-null item has the flag set.
            // Example: flags true, false and false check the box.
            bool allChecked = fDataSource.Any(goody => goody?.Is_g45_clear == true );
            cbIndication.IsChecked = allChecked;
        }

        private void UpdateByIndication(bool value)
        {
            if (fLoading)
                return;

            // Only items whose flag differs are assigned, so items that already hold the value are
            // left untouched.
            foreach (var goody in fDataSource.Where(goody => goody != null && goody.Is_g45_clear != value))
                goody.Is_g45_clear = value;
        }

        public BindingList<GTDGoody> DataSource
        {
            get
            {
                return fDataSource;
            }
            set
            {
                // Assigning the same list again skips rebinding and leaves the checkbox as it is.
                if (this.fDataSource == value)
                    return;
                try
                {
                    fLoading = true;
                    this.fDataSource = value;

                    Binding binding = new Binding()
                    {
                        Source = this.fDataSource,
                        Mode = System.Windows.Data.BindingMode.OneWay,
                    };
                    // The grid's items come from the list through a one-way binding; the grid is
                    // bound to the list object itself, not to a copy.
                    grid.SetBinding(GridControl.ItemsSourceProperty, binding);
                    UpdateIndication();
                }
                finally
                {
                    // The `finally` block resets the flag even if binding fails, so later checkbox
                    // clicks still update the items.
                    fLoading = false;
                }
            }
        }

        private void cbIndication_Checked(object sender, RoutedEventArgs e)
        {
            UpdateByIndication(true);
        }

        private void cbIndication_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateByIndication(false);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
