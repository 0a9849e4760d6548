using System;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Состояние пересчёта гр.47 новым механизмом: последнее сообщение и событие о завершении пересчёта.
    /// </summary>
    public static partial class G47RecalcStatus
    {
        public static string LastRecalcMessage { get; set; }

        public static event EventHandler<G47RecalcCompletedEventArgs> RecalcCompleted;
    }
}
