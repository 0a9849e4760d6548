/*
 * Hosts the settings pages in xContainter and shows the network page when created. Both page
 * fields are built by their initializers before the constructor body runs, so NettworkSettings
 * reads the database as soon as Settings is constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CurrencyLibrary.Core;
using CurrencyLibrary.Model;

namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        public CurrencySettings currencySettings = new CurrencySettings();
        public NettworkSettings nettworkSettings = new NettworkSettings();

        public Settings()
        {
            InitializeComponent();
            // The container is cleared first so that it holds only the network page, whatever the
            // XAML placed in it.
            xContainter.Children.Clear();
            xContainter.Children.Add(nettworkSettings);
        }

        private void ImageBlur(object sender, MouseEventArgs e)
        {
            ((Image)sender).Opacity = 0.8;
        }
        private void ImageDef(object sender, MouseEventArgs e)
        {
            ((Image)sender).Opacity = 1;
        }
    }
}
