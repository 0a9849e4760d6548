using System.Windows;

namespace Broker
{
    /// <summary>
    /// Asks the KTS goods item whose box 43 is copied to the other goods; the caller fills and reads ComboBox.
    /// </summary>
    public partial class CopyG43 : Window
    {
        public CopyG43()
        {
            InitializeComponent();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
