/*
 * Shows the change entries passed in as DataSource in the tree tv1, and lets the user switch the
 * shared PrintAllGraph setting.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Core;

namespace Broker
{
    public partial class ChangeListWindow : Window
    {
        private BindingList<BrokerDataClasses.KDT.ChangeListShow> fdata;
        public ChangeListWindow()
        {
            InitializeComponent();

            // The box is set from the stored setting before its handlers are attached, so this
            // first value is not written back.
            chkPrintAll.IsChecked = BrokerDataClasses.BrokerSaveObject.PrintAllGraph;
            chkPrintAll.Checked += chkPrintAll_Checked;
            chkPrintAll.Unchecked += chkPrintAll_Unchecked;
        }

        /// <summary>
        /// Both handlers store the box's current state; IsChecked == true turns a null state into
        /// false.
        /// </summary>
        private void chkPrintAll_Unchecked(object sender, RoutedEventArgs e)

        {
            BrokerDataClasses.BrokerSaveObject.PrintAllGraph = chkPrintAll.IsChecked == true;
        }

        private void chkPrintAll_Checked(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.BrokerSaveObject.PrintAllGraph = chkPrintAll.IsChecked == true;
        }

        /// <summary>
        /// Setting DataSource also rebinds tv1 to the new list.
        /// </summary>
        public BindingList<BrokerDataClasses.KDT.ChangeListShow> DataSource
        {
            get { return fdata; }
            set
            {
                fdata = value;
                tv1.ItemsSource = fdata;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Marking the click handled stops it from going further up the element tree.
        /// </summary>
        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Each entry recomputes its parent through UpdateParent, so DataSource must be set before
        /// the toggle is used.
        /// </summary>
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            DataSource.ForEach(s => s.UpdateParent());
        }
    }
}
