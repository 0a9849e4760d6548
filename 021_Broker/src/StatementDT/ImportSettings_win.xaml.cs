/*
 * Dialog window whose two click handlers set DialogResult, true for import and false for close,
 * and then close it, so a caller of ShowDialog can tell which button was pressed.
 */
using System.Windows;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;

namespace Broker.StatementDT
{
    public partial class ImportSettings_win : Window
    {

        public ImportSettings_win()
        {
            InitializeComponent();
        }

        private void Close_click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }


        private void Import_click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

    }
}
