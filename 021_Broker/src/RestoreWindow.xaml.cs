/*
 * Modal dialog: Restore sets DialogResult true and No sets it false, either closing the window; a
 * false result must then be confirmed with OK or closing is cancelled.
 */
namespace Broker
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public partial class RestoreWindow : Window
    {
        public RestoreWindow()
        {
            InitializeComponent();
        }

        private void bNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bRestore_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing without either button leaves DialogResult null, so no prompt appears.
            if (DialogResult == false)
            {
                if (MessageBox.Show("Файлы автосохранения будут удалены. Продолжить?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) != MessageBoxResult.OK)
                    e.Cancel = true;
            }
        }
    }
}
