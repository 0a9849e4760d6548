/*
 * Shows a promotional window: its link button opens a web page in the default browser and closes
 * the window, and OK just closes it.
 */
using System.Windows;

namespace Broker
{
    public partial class PromotionWindow : Window
    {
        public PromotionWindow()
        {
            InitializeComponent();
        }

        private void linkSite_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.vendor.example/software/product/ved-ts.php");
            Close();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
