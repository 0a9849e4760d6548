/*
 * Main window that opens the shared database connection on start and opens a new FLK editing
 * window on each button click.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            // Connects only when no shared connection exists yet; the FLK windows read
            // Sector.Core.MSSQLUtils.Connection and rely on it being set here.
            if(Sector.Core.MSSQLUtils.Connection == null)
            {
                Sector.Core.MSSQLUtils.Connect("default.udl");
            }
        }

        private void bFLK_Click(object sender, RoutedEventArgs e)
        {
            FLKWindow w = new FLKWindow();
            w.Show();
        }
    }
}
