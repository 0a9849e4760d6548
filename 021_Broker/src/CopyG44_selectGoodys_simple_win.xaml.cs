/*
 * Confirmation dialog whose button sets DialogResult to true and closes the window, so a
 * ShowDialog caller receives true only through that button.
 */
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для CopyG44_selectGoodys_simple_win.xaml
    /// </summary>
    public partial class CopyG44_selectGoodys_simple_win
    {
        public CopyG44_selectGoodys_simple_win()
        {
            InitializeComponent();
        }

      

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }
    }
}
