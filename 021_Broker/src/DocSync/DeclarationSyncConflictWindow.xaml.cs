using System;
using System.Windows;

namespace Broker.DocSync
{
    /// <summary>
    /// Выбор после разрешения конфликта при открытии: локальная копия или облачная (IsStayOnCloud); отмена - не открывать.
    /// </summary>
    public partial class DeclarationSyncConflictWindow : Window
    {
        public DeclarationSyncConflictWindow(string localNumId, DateTime? localDateModified, string cloudNumId, DateTime? cloudDateModified)
        {
            InitializeComponent();
            tbLocal.Text = $"Локальная ДТ № {localNumId}, изменена {Format(localDateModified)}";
            tbCloud.Text = $"Облачная ДТ № {cloudNumId}, изменена {Format(cloudDateModified)}";
        }

        /// <summary>
        /// Выбрана облачная копия.
        /// </summary>
        public bool IsStayOnCloud { get; private set; }

        private static string Format(DateTime? date)
        {
            return date?.ToString("dd.MM.yyyy HH:mm") ?? "—";
        }

        private void bLocal_Click(object sender, RoutedEventArgs e)
        {
            IsStayOnCloud = false;
            DialogResult = true;
        }

        private void bCloud_Click(object sender, RoutedEventArgs e)
        {
            IsStayOnCloud = true;
            DialogResult = true;
        }
    }
}
