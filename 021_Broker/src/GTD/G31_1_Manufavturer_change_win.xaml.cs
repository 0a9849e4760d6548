/*
 * A dialog window that sets DialogResult to true and closes when its button is clicked, so
 * ShowDialog returns true.
 */
using System.Windows;

namespace Broker.GTD
{
    /// <summary>
    /// G31_1_Manufavturer_change_win
    /// </summary>
    public partial class G31_1_Manufavturer_change_win : Window
    {
        public G31_1_Manufavturer_change_win()
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
