using System.Windows;

namespace CommonLib
{
    /// <summary>
    /// Предупреждение при входе; вход после него продолжается.
    /// </summary>
    public partial class NeedAutoUpdateSystemWarningWindow : Window
    {
        public NeedAutoUpdateSystemWarningWindow()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
