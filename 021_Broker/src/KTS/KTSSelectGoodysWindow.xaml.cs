/*
 * Dialog that shows a caller-supplied list in its grid and closes with a true result when OK is
 * clicked.
 */
using System.Windows;
using System.ComponentModel;

namespace Broker.KTS
{
    /// <summary>
    /// Логика взаимодействия для KTSSelectGoodysWindow.xaml
    /// </summary>
    public partial class KTSSelectGoodysWindow : Window
    {
        public KTSSelectGoodysWindow()
        {
            InitializeComponent();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

		public IBindingList DataSource
		{
			// Gives null if the grid's source is not an IBindingList.
			get { return this.grid.ItemsSource as IBindingList; }
			set { this.grid.ItemsSource = value; }
		}
	}
}
