namespace BrokerDataClasses.Service.G47Recalc
{
    public static partial class G47RecalcStatus
    {
        /// <summary>
        /// Пересчёт завершён: сообщение запоминается для строки состояния, подписчики получают событие.
        /// </summary>
        internal static void OnRecalcCompleted(string message, bool failed)
        {
            LastRecalcMessage = message;
            RecalcCompleted?.Invoke(null, new G47RecalcCompletedEventArgs(message, failed));
        }
    }
}
