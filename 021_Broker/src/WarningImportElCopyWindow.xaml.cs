using System.Windows;

namespace Broker
{
    /// <summary>
    /// The warning before an electronic copy is imported as a new declaration: confirmed — the import goes on.
    /// </summary>
    public partial class WarningImportElCopyWindow : Window
    {
        public WarningImportElCopyWindow()
        {
            InitializeComponent();
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
