using System.Windows;

namespace Broker
{
    /// <summary>
    /// The choice of the boxes the rounding command rounds in every goods item (cbG42, cbG45).
    /// </summary>
    public partial class RoundWindow : Window
    {
        public RoundWindow()
        {
            InitializeComponent();
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
