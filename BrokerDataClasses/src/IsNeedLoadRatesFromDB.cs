using System.Windows;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ответ на вопрос о загрузке ставок из базы данных (текст, заголовок, кнопки, значок).
    /// </summary>
    public delegate MessageBoxResult IsNeedLoadRatesFromDB(string message, string caption, MessageBoxButton button, MessageBoxImage icon);
}
