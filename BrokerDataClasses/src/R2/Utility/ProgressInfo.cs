namespace BrokerDataClasses.R2.Utility
{
    /// <summary>
    /// Сообщение о ходе долгой операции: состояние (доля выполненного) и результат шага.
    /// </summary>
    public class ProgressInfo<TState, TResult>
    {
        public ProgressInfo(TState state, TResult result)
        {
            State = state;
            Result = result;
        }

        public TState State { get; }

        public TResult Result { get; }
    }
}
