/*
 * Asks whether to work with an existing TD or a new one, and also records a one-based combo box
 * choice.
 */
using System.Windows;

namespace Broker.Transit
{
    public partial class Transit_CreationbyDT_askWindow
    {
        public Transit_CreationbyDT_askWindow()
        {
            InitializeComponent();

            Closing += (sender, args) =>
            {
                // Runs on every close. The first entry gives 1, and no selection (-1) gives 0.
                G44_selectedWork = ComboBox.SelectedIndex + 1;
            };
        }

        public int G44_selectedWork { get; set; }

        public bool DoWIthExistTD { get; set; }

        private void DoitWithExist(object sender, RoutedEventArgs e)
        {
            DoWIthExistTD = true;
            // Both buttons set DialogResult to true, so only DoWIthExistTD tells them apart.
            DialogResult = true;
            Close();
        }

        private void DoitWithNew(object sender, RoutedEventArgs e)
        {
            DoWIthExistTD = false;
            DialogResult = true;

            Close();
        }
    }
}
