using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ход долгой операции с оценкой оставшегося времени; IsCancel - запрос на отмену.
    /// </summary>
    public interface IProgressWithTimeRemaining
    {
        void Start();

        void Refresh(double percent, TimeSpan? timeRemaining);

        void Stop();

        bool IsCancel { get; set; }
    }
}
