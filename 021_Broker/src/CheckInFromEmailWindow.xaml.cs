using System.Windows;
using Sector.Core;

namespace Broker
{
    /// <summary>
    /// The check-in of a document received by e-mail: the window shows the document it is for
    /// (InitializeData); confirmed - DialogResult true.
    /// </summary>
    public partial class CheckInFromEmailWindow : Window
    {
        public CheckInFromEmailWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The document the check-in is made for.
        /// </summary>
        public SaveObject Document { get; private set; }

        public void InitializeData(SaveObject document)
        {
            Document = document;
            DataContext = document;
            tbDocument.Text = document is BrokerDataClasses.GTD gtd
                ? "Декларация " + gtd.GetNumID()
                : document == null ? "Документ не открыт" : "Документ " + document.GetType().Name;
            bOk.IsEnabled = document != null;
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
