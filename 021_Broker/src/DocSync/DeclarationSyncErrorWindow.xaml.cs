using System.Windows;

namespace Broker.DocSync
{
    /// <summary>
    /// Сообщение об ошибке синхронизации декларации с облаком.
    /// </summary>
    public partial class DeclarationSyncErrorWindow : Window
    {
        public DeclarationSyncErrorWindow(string title, string message)
        {
            InitializeComponent();
            Title = title;
            tbMessage.Text = message;
        }
    }
}
