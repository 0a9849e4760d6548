/*
 * A WPF user control with a grid of declaration headers, a date range and an owner selector. The
 * double-click and open button both call Open, which, like the versions button, takes the grid's
 * focused row and passes its Id to DataSource. RefreshData awaits an already completed task, shows
 * any exception in a message box and resets the cursor to the arrow.
 */
using BrokerDataClasses;
using BrokerDataClasses.DocCloud.Enums;
using BrokerDataClasses.DocCloud.Models;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker
{
    public partial class AvailableDeclarations : System.Windows.Controls.UserControl
    {
        public AvailableDeclarations()
        {
            InitializeComponent();
            // The default range covers the last fifteen days, ending today.
            eStartDate.EditValue = DateTime.Today.AddDays(-15);
            eStopDate.EditValue = DateTime.Today;
            eOwner.SelectedIndex = 1;
        }

        /// <summary>
        /// The host must set this before any open or versions action runs, since those handlers
        /// call it without a null check.
        /// </summary>
        public DataShowBase DataSource { get; set; }

        private async void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            await RefreshData();
        }

        public async Task RefreshData()
        {
            try
            {
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                Cursor = System.Windows.Input.Cursors.Arrow;
                MessageBox.Show(WindowHelper.GetWindow(this), ex.ToString(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Acts on the focused row, not on the point that was clicked.
        /// </summary>
        private async void grid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            await Open();
        }

        private async void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            await Open();
        }

        private async Task Open()
        {
            // Yields null when no row is focused or the row is not a GTDHeader; the user is then
            // warned and nothing opens.
            var doc = grid.GetFocusedRow() as GTDHeader;
            if (doc == null)
            {
                MessageBox.Show(WindowHelper.GetWindow(this), "Выберите документ.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            await DataSource.OpenFromCloud(doc.Id, null);
        }

        private async void btnVersions_Click(object sender, RoutedEventArgs e)
        {
            var doc = grid.GetFocusedRow() as GTDHeader;
            if (doc == null)
            {
                MessageBox.Show(WindowHelper.GetWindow(this), "Выберите документ.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            await DataSource.OpenCloudVersions(doc.Id);
        }
    }
}
