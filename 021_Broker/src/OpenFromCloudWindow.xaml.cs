/*
 * Asks the user for a link to a document and stores the text as entered in URL. Load closes the
 * dialog with true only when the text is not blank; Cancel closes it with false. The GTD property
 * is never set here.
 */
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;

namespace Broker
{
    /// <summary>Окно открытия электронного документа из облака по ссылке.</summary>
    public partial class OpenFromCloudWindow : Window
    {
        public OpenFromCloudWindow()
        {
            InitializeComponent();
        }

        /// <summary>Ссылка на файл</summary>
        public string URL { get; set; }

        /// <summary>ГТД из файла</summary>
        public BrokerDataClasses.GTD GTD { get; set; }

        private void bLoad_Click(object sender, RoutedEventArgs e)
        {
            URL = eURL.Text;
            if (string.IsNullOrWhiteSpace(URL))
            {
                MessageBox.Show(this, "Введите ссылку на документ.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // On a window shown with ShowDialog, setting DialogResult also closes it.
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focuses the link box so the user can paste at once.
            eURL.Focus();
        }
    }
}
