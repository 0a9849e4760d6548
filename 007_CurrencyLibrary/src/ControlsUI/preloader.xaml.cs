/*
 * Shows the Preloader XAML view; the code only loads its markup and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Interaction logic for Preloader.xaml
    /// </summary>
    public partial class Preloader : UserControl
    {
        public Preloader()
        {
            this.InitializeComponent();
        }
    }
}
