/*
 * A contacts window. Each link handler hands a web, chat or mail address to Process.Start, which
 * opens it with the system's default handler. The window closes from the close image, the close
 * link or the Escape key.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для contacts.xaml
    /// </summary>
    public partial class Contacts : Window
    {
        public Contacts()
        {
            InitializeComponent();
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void ShowMaplink_Click(object sender, RoutedEventArgs e)
        {
            // Opens a map location in the default browser.
            Process.Start("https://go.2gis.com/lhv2d");
        }

        private void Priceslink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://price.vendor.example/");
        }


        private void TechSupportlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://help.vendor.example/#showmore");
        }

        private void AnalyticsSupportlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://help.vendor.example/#showmore2");
        }

        /// <summary>
        /// The three chat handlers differ only in the number they open.
        /// </summary>
        private void SalesWhatsApplink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://wa.me/70000000001");
        }

        private void TechWhatsApplink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://wa.me/70000000002");
        }
        private void DeclarationWhatsApplink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://wa.me/70000000003");
        }

        /// <summary>
        /// Mail links take the address from the text of the hyperlink's first Run and open it as a
        /// mailto: address. If the first inline is not a Run, nothing happens.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var link = (Hyperlink)sender;
            var run = link.Inlines.FirstOrDefault() as Run;

            if (run != null)
                Process.Start($"mailto:{run.Text}");
        }

        private void linkClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Escape closes the window; any other key is ignored.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }
    }
}
