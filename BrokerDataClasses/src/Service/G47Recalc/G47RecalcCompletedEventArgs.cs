using System;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Итог пересчёта гр.47 новым механизмом: сообщение для строки состояния и признак ошибки.
    /// </summary>
    public class G47RecalcCompletedEventArgs : EventArgs
    {
        public G47RecalcCompletedEventArgs(string message, bool failed)
        {
            Message = message;
            Failed = failed;
        }

        public string Message { get; }

        public bool Failed { get; }
    }
}
