/*
 * Two-button dialog whose answer is IsTT: the first handler sets it false and the second sets it
 * true.
 */
using System.Windows;

namespace Broker.Transit
{
    public partial class SelectTypeofTD
    {
        public SelectTypeofTD()
        {
            InitializeComponent();
            // Defaults to true, so closing without a button reports true.
            IsTT = true;
        }

        public bool IsTT { get; set; }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            IsTT = false;
            Close();
        }

        private void ButtonBase_OnClick_2(object sender, RoutedEventArgs e)
        {
            IsTT = true;
            Close();
        }
    }
}
