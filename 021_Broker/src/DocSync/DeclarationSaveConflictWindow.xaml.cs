using System.Windows;

namespace Broker.DocSync
{
    /// <summary>
    /// Сообщение после разрешения конфликта при сохранении: какие номера получили локальная и облачная копии.
    /// </summary>
    public partial class DeclarationSaveConflictWindow : Window
    {
        public DeclarationSaveConflictWindow(string localNumId, string cloudNumId)
        {
            InitializeComponent();
            tbMessage.Text = $"Декларация изменена и на этом компьютере, и в облаке. Ваши изменения сохранены как ДТ № {localNumId}, " +
                             $"облачная версия - как ДТ № {cloudNumId}.";
        }
    }
}
