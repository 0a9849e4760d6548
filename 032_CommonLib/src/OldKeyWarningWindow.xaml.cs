using System.Windows;

namespace CommonLib
{
    /// <summary>
    /// Предупреждение об устаревшей версии ключа; вход после него прекращается.
    /// </summary>
    public partial class OldKeyWarningWindow : Window
    {
        public OldKeyWarningWindow(string keyVersion)
        {
            InitializeComponent();
            MessageText.Text = "Версия ключа " + keyVersion + " устарела. Обратитесь в техническую поддержку для обновления ключа.";
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
