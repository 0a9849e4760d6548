using System.Windows;

namespace CommonLib
{
    /// <summary>
    /// Предупреждение при входе; вход после него продолжается.
    /// </summary>
    public partial class MSSQL2005WarningWindow : Window
    {
        public MSSQL2005WarningWindow()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
