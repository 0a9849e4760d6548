/*
 * Displays a tip window from the optimization window, which closes itself when its tip view raises
 * its close event or the left mouse button is released.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Broker
{
    public partial class DbOptimizationTipWindow : Window
    {
        public DbOptimizationTipWindow()
        {
            InitializeComponent();
        }

        private void VTip_OnCloseTip(object sender, EventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
