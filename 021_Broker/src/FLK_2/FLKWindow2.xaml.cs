/*
 * Shows the result rows of the given FLKBase check in a grid and closes on the Close button.
 */
using System.Windows;
using BrokerDataClasses.FLK_2;

namespace Broker.FLK_2
{
    /// <summary>
    /// Логика взаимодействия для FLKWindow2.xaml
    /// </summary>
    public partial class FLKWindow2
    {
        public FLKWindow2(FLKBase flk)
        {
            InitializeComponent();
            grid.ItemsSource = flk.Result;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
