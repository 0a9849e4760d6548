using System.Windows;

namespace Broker
{
    /// <summary>
    /// Параметры партии иностранных товаров перед выборкой отчёта (ITETT1Report.PartySource).
    /// </summary>
    public partial class ForeignGoodsParametersWindow : Window
    {
        public ForeignGoodsParametersWindow(string partySource)
        {
            InitializeComponent();
            txtPartySource.Text = partySource;
        }

        /// <summary>
        /// Источник партии, заданный в окне (после OK).
        /// </summary>
        public string PartySource { get; private set; }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            PartySource = txtPartySource.Text.Trim();
            DialogResult = true;
        }
    }
}
