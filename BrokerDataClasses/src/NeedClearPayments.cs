using System.Windows;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ответ на вопрос об очистке платежей (текст, заголовок, кнопки, значок).
    /// </summary>
    public delegate MessageBoxResult NeedClearPayments(string message, string caption, MessageBoxButton button, MessageBoxImage icon);
}
